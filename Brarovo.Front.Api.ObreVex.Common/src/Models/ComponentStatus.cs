/*
 * One loading step as sent in PluginStatus; unlike ComponentDefinitionState, its Status is not
 * nullable, so it always holds a value.
 */
using System;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Enums;
using LoadingStatus.Helpers.Enums;

namespace Brarovo.Front.Api.ObreVex.Common.Models
{
    public class ComponentStatus
    {
        public ComponentDefinitionStateId Id { get; set; }

        public Status Status { get; set; }

        public string[] Messages { get; set; } = Array.Empty<string>();
    }
}
