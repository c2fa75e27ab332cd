using System.Collections.Generic;

namespace LightningFront.CommonV2.COM.Settings
{
    /// <summary>
    /// Serial keypad settings: the port to listen on and the action for each received code.
    /// </summary>
    public interface IComSettings
    {
        Connection Connection { get; set; }

        List<ComAction> Keys { get; set; }
    }

    public class ComSettings : IComSettings
    {
        /// <summary>
        /// File name of the settings, in the screen's folder under Par.
        /// </summary>
        public const string DefaultSettingsFile = "ComSettings.xml";

        public Connection Connection { get; set; }

        public List<ComAction> Keys { get; set; }
    }

    public class Connection
    {
        public bool Enable { get; set; }

        public string Port { get; set; }

        public int BaudRate { get; set; } = 9600;

        public bool DtrEnable { get; set; } = true;

        /// <summary>
        /// Seconds between checks that the port is still present; zero or less turns the check off.
        /// </summary>
        public int CheckTime { get; set; }
    }

    /// <summary>
    /// Name is the received code in hex (for example "01"), Value the name of the action it runs.
    /// </summary>
    public class ComAction
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
