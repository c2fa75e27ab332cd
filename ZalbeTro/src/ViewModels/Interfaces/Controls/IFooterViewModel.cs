/*
 * Declares the footer state: time and screen title as text, an on flag, a data-exchange flag and a
 * warning with its message. ManualUpdate receives the whole window state.
 */
using LightningFront.CommonV2.Models.Interfaces.Infos.WindowInfos.Base;
using LightningFront.CommonV2.ViewModels.Interfaces.Base;

namespace ZalbeTro.ViewModels.Interfaces.Controls;

public interface IFooterViewModel
    : IViewModel
{
    string Time { get; set; }

    string ScreenTitle { get; set; }

    bool IsOn { get; set; }

    bool UhcDataExchangeEnabled { get; set; }

    bool ShowWarning { get; set; }

    string WarningMessage { get; set; }

    void ManualUpdate(IWindowInfoBase window);
}
