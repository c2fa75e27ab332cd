/*
 * Declares the main screen view model. It holds loading and error state, child view models for
 * style, grills, footer and plugin status, a sound flag, a try-count message with its own
 * visibility flag, and two kinds of error popup.
 */
using Avalonia.Input;
using ZalbeTro.ViewModels.Interfaces.Controls;
using ZalbeTro.ViewModels.Interfaces.LoadingStatus;
using ZalbeTro.ViewModels.Interfaces.Style;
using LightningFront.CommonV2.ViewModels.Interfaces;

namespace ZalbeTro.ViewModels.Interfaces;
public interface IZalbeTroViewModel : IUpdateViewModel, ICloseableViewModel, IInitAgentViewModel
{
    bool IsPerLoading { get; set; }

    bool HasError { get; set; }

    string ErrorMessage { get; set; }
    
    IStyleViewModel Style { get; set; }

    IGrillsViewModel Grills { get; set; }

    IFooterViewModel Footer { get; set; }

    bool IsNeedPlaySound { get; set; }

    string TryCountMessage { get; set; }

    bool TryCountMessageVisible { get; set; }

    /// <summary>
    /// Takes the Avalonia key event arguments, so keyboard input reaches the view model as the raw
    /// event.
    /// </summary>
    void SendKeyAction(KeyEventArgs e);

    IPluginStatusViewModel PluginStatus { get; set; }

    /// <summary>
    /// Set separately from ShowingErrorWithTimer, while the window info model keeps both flags
    /// together in one error object.
    /// </summary>
    bool ShowingOldOrdersError { get; set; }
    
    /// <summary>
    /// Сообщение об ошибке с таймером для скрытия
    /// </summary>
    string ExceptionMessageWithTimer { get; set; }

    /// <summary>
    /// Показывать сообщение об ошибке с таймером для скрытия
    /// </summary>
    bool ShowingErrorWithTimer { get; set; }

    void CloseOldOrdersError();
}
