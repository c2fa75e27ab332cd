// Stand-in for the outside LoadingStatus library: the set of loading steps of a program.
using System;
using System.Collections.Generic;
using System.Linq;

namespace LoadingStatus.Checker
{
    public class ComponentChecker<T> : IComponentChecker<T> where T : IComponentState
    {
        private readonly List<IComponentDefinition<T>> definitions = new List<IComponentDefinition<T>>();

        public event Action<IComponentChecker<T>> Changed;

        public IEnumerable<T> ComponentStates
        {
            get
            {
                lock (definitions)
                {
                    return definitions.Select(d => d.State).ToArray();
                }
            }
        }

        public void AddComponentDefinition(IComponentDefinition<T> definition)
        {
            lock (definitions)
            {
                definitions.Add(definition);
            }
            definition.Changed += _ => Changed?.Invoke(this);
        }

        public IComponentDefinition<T> GetComponentDefinitionByStateId(Enum stateId)
        {
            lock (definitions)
            {
                return definitions.FirstOrDefault(d => Equals(d.State.Id, stateId));
            }
        }

        public void StartProcessing()
        {
            IComponentDefinition<T>[] toRun;
            lock (definitions)
            {
                toRun = definitions.ToArray();
            }
            foreach (var definition in toRun)
            {
                definition.Run();
            }
        }
    }
}
