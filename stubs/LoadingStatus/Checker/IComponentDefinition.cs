// Stand-in for the outside LoadingStatus library: one loading step and its state changes.
using System;
using LoadingStatus.Helpers.Enums;

namespace LoadingStatus.Checker
{
    public interface IComponentDefinition<T> where T : IComponentState
    {
        T State { get; }

        /// <summary>
        /// Raised after every change of the state.
        /// </summary>
        event Action<IComponentDefinition<T>> Changed;

        /// <summary>
        /// Runs the step's own action, if it has one.
        /// </summary>
        void Run();

        /// <summary>
        /// Clears the result: Status becomes null.
        /// </summary>
        void Waiting(params string[] messages);

        void Success(params string[] messages);

        void Error(params string[] messages);

        void SetStatus(Status? status, params string[] messages);
    }
}
