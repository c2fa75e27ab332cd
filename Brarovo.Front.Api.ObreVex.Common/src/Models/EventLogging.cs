namespace Brarovo.Front.Api.ObreVex.Common.Models
{
    public class EventLogging
    {
        /// <summary>
        /// Источник записей в журнале событий
        /// </summary>
        public string SourceName { get; set; }

        /// <summary>
        /// Журнал событий
        /// </summary>
        public string JournalName { get; set; }

        /// <summary>
        /// Записывать в лог ошибки записи в журнал событий
        /// </summary>
        public bool DebugEventLogging { get; set; }
    }
}
