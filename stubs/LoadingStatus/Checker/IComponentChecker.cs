// Stand-in for the outside LoadingStatus library: the set of loading steps of a program.
using System;
using System.Collections.Generic;

namespace LoadingStatus.Checker
{
    public interface IComponentChecker<T> where T : IComponentState
    {
        /// <summary>
        /// Raised whenever any added definition changes.
        /// </summary>
        event Action<IComponentChecker<T>> Changed;

        /// <summary>
        /// States of the added definitions, in the order they were added.
        /// </summary>
        IEnumerable<T> ComponentStates { get; }

        void AddComponentDefinition(IComponentDefinition<T> definition);

        /// <summary>
        /// Null when no definition has a state with this id.
        /// </summary>
        IComponentDefinition<T> GetComponentDefinitionByStateId(Enum stateId);

        /// <summary>
        /// Runs the action of every definition, in the order they were added.
        /// </summary>
        void StartProcessing();
    }
}
