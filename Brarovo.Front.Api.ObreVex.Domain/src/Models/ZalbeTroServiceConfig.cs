using System;
using System.IO;
using Brarovo.Front.Api.ObreVex.Common.Models;

namespace Brarovo.Front.Api.ObreVex.Domain.Models
{
    /// <summary>
    /// Settings of the plug-in, read from Par/SettingsBB.xml beside its assembly. Sections that
    /// start as new() keep their defaults when the file leaves them out; EventLogging stays null.
    /// </summary>
    public class ZalbeTroServiceConfig
    {
        /// <summary>
        /// Общие настройки плагина
        /// </summary>
        public PluginSettings PluginSettings { get; set; } = new PluginSettings();

        /// <summary>
        /// Настройки журнала событий
        /// </summary>
        public EventLogging EventLogging { get; set; }

        /// <summary>
        /// Полный путь к файлу хранилища (LiteDB)
        /// </summary>
        public string StorageDbAbsolutePath { get; set; }

        /// <summary>
        /// Настройки очистки устаревших записей
        /// </summary>
        public GarbageCollector GarbageCollector { get; set; } = new GarbageCollector();

        /// <summary>
        /// Настройки сообщений об ошибках и повторов запросов
        /// </summary>
        public ExceptionSettings ExceptionSettings { get; set; } = new ExceptionSettings();

        /// <summary>
        /// Настройки терминала
        /// </summary>
        public BBSettings BBSettings { get; set; } = new BBSettings();

        /// <summary>
        /// Настройки особых грилей
        /// </summary>
        public SpecialGrillSettings SpecialGrillSettings { get; set; } = new SpecialGrillSettings();

        /// <summary>
        /// Папка сборки плагина; от нее ищется Par/SettingsBB.xml
        /// </summary>
        public string AssemblyPath { get; set; } = Path.GetDirectoryName(typeof(ZalbeTroServiceConfig).Assembly.Location);
    }

    public class PluginSettings
    {
        /// <summary>
        /// Запускать плагин
        /// </summary>
        public bool PluginEnabled { get; set; }

        /// <summary>
        /// Время ожидания готовности braratro при запуске, в секундах
        /// </summary>
        public int BraratroInfraWaitTime { get; set; } = 30;

        /// <summary>
        /// Адрес braratro на этом компьютере, например http://127.0.0.1:5051/
        /// </summary>
        public string BraratroInfraUrl { get; set; }

        /// <summary>
        /// Номер TCP порта, к которому подключаются экраны
        /// </summary>
        public int TcpPortNumber { get; set; }

        /// <summary>
        /// Учитывать данные плагина UHC
        /// </summary>
        public bool UhcDataExchangeEnabled { get; set; }

        /// <summary>
        /// Номер UDP порта (на 127.0.0.1), на который плагин UHC шлет изменения продуктов; 0 - любой свободный
        /// </summary>
        public int UhcUdpPortNumber { get; set; }

        /// <summary>
        /// Заказ, последняя позиция которого напечатана раньше этого срока, не считается и вызывает ошибку старых заказов
        /// </summary>
        public TimeSpan MaxPrintTime { get; set; } = TimeSpan.FromHours(1);

        /// <summary>
        /// Создавать тестовый заказ с особыми грилями раз в минуту (DebugSpecialGrillHelper)
        /// </summary>
        public bool DebugSpecialGrillEnabled { get; set; }
    }

    public class GarbageCollector
    {
        /// <summary>
        /// Возраст, после которого запись хранилища считается устаревшей
        /// </summary>
        public TimeSpan TimespanWhenRecordObsolete { get; set; } = TimeSpan.FromDays(1);
    }

    public class BBSettings
    {
        /// <summary>
        /// Код терминала, для которого запрашиваются продукты
        /// </summary>
        public string TerminalCode { get; set; }
    }
}
