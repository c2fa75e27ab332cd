/*
 * Exposes display style to views using Avalonia types where the style config model uses strings: a
 * FontFamily for the font name, a FontWeight, and a Bitmap in place of the image file name. The
 * colors stay as strings.
 */
using Avalonia;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using LightningFront.CommonV2.Models.Interfaces.Infos.WindowInfos.Base;
using LightningFront.CommonV2.ViewModels.Interfaces.Base;

namespace ZalbeTro.ViewModels.Interfaces.Style;

public interface IStyleViewModel
    : IViewModel
{
    string EmptyCellsColor { get; set; }

    string FullCellsColor { get; set; }

    FontFamily FontFamily { get; set; }

    string FontColor { get; set; }

    int ProductsFontSize { get; set; }

    int FontSizeRemovedModifier { get; set; }

    FontWeight FontWeight { get; set; }

    /// <summary>
    /// This member has no setter, so it cannot be assigned through this interface.
    /// </summary>
    Thickness WhithoutModifierTextMargin { get; }

    bool IsActiveTouchscreen { get; set; }

    bool IsFullScreen { get; set; }

    Bitmap ImageNo { get; set; }

    int DesiredScreenIndex { get; set; }

    void ManualUpdate(IWindowInfoBase window);
}
