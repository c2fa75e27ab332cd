using System;
using System.Diagnostics;
using Brarovo.Front.Api.ObreVex.Common.Interfaces;

namespace Brarovo.Front.Api.ObreVex.Common.Helpers
{
    /// <summary>
    /// Writes errors to the NLog logger (when one is given) and, on Windows only, to the event
    /// journal under the given source.
    /// </summary>
    public class EventViewerHelper : IEventViewerHelper
    {
        private readonly NLog.ILogger logger;
        private readonly string source;
        private readonly string journal;
        private readonly bool debug;

        /// <param name="debug">When set, a failure to write to the journal is logged.</param>
        public EventViewerHelper(NLog.ILogger logger, string source, string journal, bool debug)
        {
            this.logger = logger;
            this.source = source;
            this.journal = journal;
            this.debug = debug;
        }

        public void WriteError(string message)
        {
            logger?.Error(message);

            if (!OperatingSystem.IsWindows())
            {
                return;
            }

            try
            {
                // Registering a new source needs administrator rights; an existing one does not.
                if (!EventLog.SourceExists(source))
                {
                    EventLog.CreateEventSource(source, journal);
                }
                EventLog.WriteEntry(source, message, EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                if (debug)
                {
                    logger?.Error($"Event journal \"{journal}\" ({source}): {ex.Message}");
                }
            }
        }
    }
}
