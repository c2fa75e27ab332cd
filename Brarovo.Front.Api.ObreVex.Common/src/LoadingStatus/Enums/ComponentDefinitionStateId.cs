using System.ComponentModel;

namespace Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Enums
{
    /// <summary>
    /// Loading steps; the description is the name shown for the step.
    /// </summary>
    public enum ComponentDefinitionStateId
    {
        [Description("Настройки")]
        Settings,

        [Description("Параметры соединения")]
        Connection,

        [Description("Графический интерфейс")]
        Graphic,

        [Description("Подключение к серверу приложения")]
        TCPClient,

        [Description("Настройки плагина")]
        PluginSettings,

        [Description("Типы мяса из braratro")]
        BraratroData
    }
}
