// Stand-in for the outside LoadingStatus library: one loading step and its state changes.
using System;
using LoadingStatus.Helpers.Enums;

namespace LoadingStatus.Checker
{
    public class ComponentDefinition<T> : IComponentDefinition<T> where T : IComponentState
    {
        private readonly Action<IComponentDefinition<T>> action;
        private readonly object locker = new object();

        public ComponentDefinition(T state, Action<IComponentDefinition<T>> action = null)
        {
            State = state;
            this.action = action;
        }

        public T State { get; }

        public event Action<IComponentDefinition<T>> Changed;

        public void Run()
        {
            action?.Invoke(this);
        }

        public void Waiting(params string[] messages) => SetStatus(null, messages);

        public void Success(params string[] messages) => SetStatus(Status.Success, messages);

        public void Error(params string[] messages) => SetStatus(Status.Error, messages);

        public void SetStatus(Status? status, params string[] messages)
        {
            lock (locker)
            {
                State.Status = status;
                State.Messages = messages ?? Array.Empty<string>();
            }
            Changed?.Invoke(this);
        }
    }
}
