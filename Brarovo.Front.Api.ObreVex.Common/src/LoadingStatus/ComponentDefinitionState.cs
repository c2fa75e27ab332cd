/*
 * One loading step's id, result and messages as the LoadingStatus checker tracks them, typed by
 * this product's step ids.
 */
using System;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Enums;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Interfaces;
using LoadingStatus.Checker;
using LoadingStatus.Helpers.Enums;

namespace Brarovo.Front.Api.ObreVex.Common.LoadingStatus
{
    public class ComponentDefinitionState : IComponentDefinitionState
    {
        public ComponentDefinitionStateId Id { get; set; }

        /// <summary>
        /// Explicit implementation, so the checker reads the id as a plain Enum while this class
        /// keeps it typed.
        /// </summary>
        Enum IComponentState.Id => Id;

        /// <summary>
        /// Null until the step has a result.
        /// </summary>
        public Status? Status { get; set; }

        public string[] Messages { get; set; } = Array.Empty<string>();
    }
}
