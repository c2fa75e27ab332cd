/*
 * Static shortcuts that set a loading step's state through the checker's component definition.
 * Waiting sets the Info status itself through SetStatus, while Success and Error hand the messages
 * to the definition's own methods.
 */
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Interfaces;
using LoadingStatus.Checker;
using LoadingStatus.Helpers.Enums;

namespace Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Helpers
{
    public static class ComponentDefinitionHelper
    {
        /// <summary>
        /// Shows the step as running (Info) with the messages given.
        /// </summary>
        public static void Waiting(IComponentDefinition<IComponentDefinitionState> cd, string[] messages)
        {
            // Info shows the step as still running rather than finished with a result.
            cd.SetStatus(Status.Info, messages);
        }

        public static void Success(IComponentDefinition<IComponentDefinitionState> cd, string[] messages)
        {
            cd.Success(messages);
        }

        public static void Error(IComponentDefinition<IComponentDefinitionState> cd, string[] messages)
        {
            cd.Error(messages);
        }
    }
}
