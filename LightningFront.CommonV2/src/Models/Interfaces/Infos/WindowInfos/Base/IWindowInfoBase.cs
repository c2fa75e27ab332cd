namespace LightningFront.CommonV2.Models.Interfaces.Infos.WindowInfos.Base
{
    /// <summary>
    /// Screen state shared by every window info: screen name, connection error and footer flags.
    /// </summary>
    public interface IWindowInfoBase
    {
        string Window { get; set; }

        string ExceptionMessage { get; set; }

        int TryCount { get; set; }

        int MaxAttempts { get; set; }

        bool UhcDataExchangeEnabled { get; set; }

        bool ShowWarning { get; set; }

        string WarningMessage { get; set; }
    }
}
