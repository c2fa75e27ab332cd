/*
 * Runs the settings check for one screen and reports the outcome on a component definition. The
 * definition is marked waiting first, then success or error. Any error lines the check returns are
 * written to the event viewer and the logger, whatever the outcome.
 */
using System;
using Brarovo.Front.Api.ObreVex.Common.Interfaces;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Interfaces;
using LoadingStatus.Checker;
using NLog;
using ILogger = NLog.ILogger;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Helpers;

namespace ZalbeTro.Models.LoadingStatus
{
    public class ComponentDefinitionActions
    {
        private IEventViewerHelper eventViewerHelper;

        private ILogger logger;

        /// <summary>
        /// Screen identifier passed unchanged to the settings check.
        /// </summary>
        private readonly string screen;

        public ComponentDefinitionActions(
            string screen,
            ILogger logger,
            IEventViewerHelper eventViewerHelper)
        {
            this.eventViewerHelper = eventViewerHelper;
            this.screen = screen;
            this.logger = logger;
        }

        public void SettingsAction(IComponentDefinition<IComponentDefinitionState> cd)
        {
            // Starting as empty arrays means the catch and finally blocks see empty arrays if
            // Check throws before setting them.
            string[] showError = new string[0];
            string[] errors = new string[0];

            ComponentDefinitionHelper.Waiting(cd, Array.Empty<string>());

            try
            {
                if (Services.SettingsServices.Check(screen, out showError, out errors))
                {
                    ComponentDefinitionHelper.Success(cd, Array.Empty<string>());
                }
                else
                {
                    ComponentDefinitionHelper.Error(cd, showError);
                }
            }
            catch (Exception ex)
            {
                this.logger?.Error(ex.ToString());

                this.eventViewerHelper?.WriteError(ex.Message);

                ComponentDefinitionHelper.Error(cd, showError);
            }
            finally
            {
                // Runs after success, failure or an exception. All lines are joined with CRLF into
                // one event viewer entry, while only non-empty lines go to the logger one at a
                // time.
                if (errors is not null)
                {
                    if (errors.Length > 0)
                    {
                        this.eventViewerHelper?.WriteError(string.Join("\r\n", errors));
                    }

                    foreach (var error in errors)
                    {
                        if (!string.IsNullOrEmpty(error))
                        {
                            logger?.Error(error);
                        }
                    }
                }
            }
        }
    }
}
