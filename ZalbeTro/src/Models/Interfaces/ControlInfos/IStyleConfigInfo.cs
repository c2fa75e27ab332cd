/*
 * Carries display settings as plain values, with the colors, font name and font weight all kept as
 * strings.
 */
using LightningFront.CommonV2.Models.Interfaces.Infos.Base;

namespace ZalbeTro.Models.Interfaces.ControlInfos;

public interface IStyleConfigInfo : IInfo
{
    string EmptyCellsColor { get; set; }

    string FullCellsColor { get; set; }

    string Font { get; set; }

    string FontColor { get; set; }

    /// <summary>
    /// Ordinary and special grills each take their own font size.
    /// </summary>
    int FontSizeForGrill { get; set; }

    int FontSizeForSpecGrill { get; set; }

    string FontWeight { get; set; }

    bool IsActiveTouchscreen { get; set; }

    bool IsFullScreen { get; set; }

    /// <summary>
    /// The image is given here only by its file name.
    /// </summary>
    string ImageNoFileName { get; set; }

    int DesiredScreenIndex { get; set; }
}
