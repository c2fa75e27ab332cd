/*
 * Plain settable screen state; the timed-error part bundles the old-orders popup flags and message
 * with its timeout.
 */
using ZalbeTro.Models.Interfaces.ControlInfos;
using ZalbeTro.Models.Interfaces.LoadingStatus;
using ZalbeTro.Models.Interfaces.WindowInfos;

namespace ZalbeTro.Models.Infos.WindowInfos;

/// <summary>
/// Whole screen state built by AgentModel from one agent window.
/// </summary>
public class WindowInfo : IWindowInfo
{
    /// <summary>
    /// Screen name shown in the footer.
    /// </summary>
    public string Window { get; set; }

    public string ExceptionMessage { get; set; }

    /// <summary>
    /// TryCount and MaxAttempts are copied from the window together with ExceptionMessage.
    /// </summary>
    public int TryCount { get; set; }

    public int MaxAttempts { get; set; }

    public bool UhcDataExchangeEnabled { get; set; }

    public bool ShowWarning { get; set; }

    public string WarningMessage { get; set; }

    public IStyleConfigInfo StyleConfig { get; set; }

    /// <summary>
    /// Null when the agent's window is not the domain Window.
    /// </summary>
    public IGrillContainerInfo GrillContainer { get; set; }

    /// <summary>
    /// True only when the configured sound rule fires for this window against the previous totals.
    /// </summary>
    public bool IsNeedPlaySound { get; set; }

    public IPluginStatusInfo PluginStatus { get; set; }

    public IErrorWithTimerInfo ErrorWithTimer { get; set; }
}

public class ErrorWithTimerInfo : IErrorWithTimerInfo
{
    public bool ShowingOldOrdersError { get; set; }

    public bool ShowingErrorWithTimer { get; set; }

    /// <summary>
    /// Taken from the screen's settings, not from the window.
    /// </summary>
    public int OldOrdersMessageTimeout { get; set; }

    public bool HidingErrorWithTimer { get; set; }

    public string MessageErrorWithTimer { get; set; }
}
