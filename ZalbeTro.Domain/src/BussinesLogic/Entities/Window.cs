/*
 * Window model handed to the view: sorted grill lists, connection-retry state, warning text,
 * merged loading statuses and a closable error with its timer flags. A TryCount of -1 marks
 * exhausted connection attempts.
 */
using LightningFront.CommonV2.Communication.Interfaces.Window;

namespace ZalbeTro.Domain.BussinesLogic.Entities
{
  public class Window : IWindow
  {
    public string ExceptionMessage { get; set; }
    public int TryCount { get; set; }
    public int MaxAttempts { get; set; }
    public Gril[] Grils { get; set; }
    public SpecGril[] SpecGrils { get; set; }
    public bool UhcDataExchangeEnabled { get; set; }
    public bool ShowWarning { get; set; }
    public string WarningMessage { get; set; }

    /// <summary>
    /// Set to null once every loading status has succeeded.
    /// </summary>
    public PluginStatus PluginStatus { get; set; }

    public bool ShowingOldOrdersError { get; set; }

    public bool ShowingErrorWithTimer { get; set; }

    public string MessageErrorWithTimer { get; set; }

    public bool HidingErrorWithTimer { get; set; }
  }
}
