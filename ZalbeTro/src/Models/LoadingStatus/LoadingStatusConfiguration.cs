/*
 * Registers two status components for one screen on the checker and links them. The settings
 * component runs its action through a ComponentDefinitionActions built for the screen. The
 * connection component only reacts: a settings Error puts it into an error with a fixed message,
 * and a settings Info sets it to waiting. Connection errors that carry messages are then written
 * both to the logger and to the event log.
 */
using ZalbeTro.Domain.Configs.Interfaces;
using LoadingStatus.Checker;
using LoadingStatus.Helpers.Enums;
using NLog;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Enums;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Helpers;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Interfaces;

namespace ZalbeTro.Models.LoadingStatus
{
    public static class LoadingStatusConfiguration
    {
        /// <summary>
        /// Extension method, so callers configure a checker in place; screen only reaches the
        /// settings action.
        /// </summary>
        public static void BuildDefinitions(this IComponentChecker<IComponentDefinitionState> checker,
            string screen, IConfigs defConfig, ILogger logger)
        {
            // If defConfig, FrontConfig or EventLogging is null, the helper falls back to the
            // "Application" source and journal with debug logging off, so eventViewerHelper is
            // never null here.
            var eventViewerHelper = defConfig?.FrontConfig?.EventLogging != null
                                            ? new EventViewerHelper(
                                                logger, defConfig.FrontConfig.EventLogging.SourceName,
                                                defConfig.FrontConfig.EventLogging.JournalName,
                                                defConfig.FrontConfig.EventLogging.DebugEventLogging)
                                            : new EventViewerHelper(logger, "Application", "Application", false);
            var actions = new ComponentDefinitionActions(screen, logger, eventViewerHelper);

            var settingsDefinition = new ComponentDefinition<IComponentDefinitionState>(
                new ComponentDefinitionState
                {
                    Id = ComponentDefinitionStateId.Settings
                },
                actions.SettingsAction
            );
            checker.AddComponentDefinition(settingsDefinition);
            // Has no action and starts at Info; only the settings handler below moves it.
            var connectionDefenition = new ComponentDefinition<IComponentDefinitionState>(
                new ComponentDefinitionState
                {
                    Id = ComponentDefinitionStateId.Connection,
                    Status = Status.Info
                }
            );
            checker.AddComponentDefinition(connectionDefenition);           

            settingsDefinition.Changed += (state) =>
            {
                switch (state.State.Status)
                {
                    case Status.Error:
                        const string ErrorMessage = "Не удается установить соединение с сервером приложения. Необходимо проверить конфигурационные файлы.";
                        connectionDefenition.Error(ErrorMessage);
                        break;
                    case Status.Info:
                        connectionDefenition.Waiting();
                        break;
                    // Other settings statuses leave the connection state unchanged.
                    default:
                        break;
                }
            };

            connectionDefenition.Changed += (state) =>
            {
                // Logs only errors that carry messages; ["a","b"] is written as "a\r\nb".
                if (state.State.Status == Status.Error
                    && state.State.Messages != null
                    && state.State.Messages.Length > 0)
                {
                    // With a null logger, the error still goes to the event log.
                    logger?.Error(string.Join("\r\n", state.State.Messages));
                    eventViewerHelper?.WriteError(string.Join("\r\n", state.State.Messages));
                }
            };
        }
    }
}
