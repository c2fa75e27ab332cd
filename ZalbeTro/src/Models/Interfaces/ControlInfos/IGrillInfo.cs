/*
 * Describes one ordinary grill by its sort position, its title, a count and a background held as a
 * string.
 */
using LightningFront.CommonV2.Models.Interfaces.Infos.Base;

namespace ZalbeTro.Models.Interfaces.ControlInfos;

public interface IGrillInfo : IInfo
{
    /// <summary>
    /// Порядок сортировки
    /// </summary>
    int SortIndex { get; set; }

    string Title { get; set; }

    int Count { get; set; }

    string Background { get; set; }
}
