/*
 * Describes a special grill with the same sort index, title, count and background fields as an
 * ordinary grill, plus a list of modifiers.
 */
using System.Collections.Generic;
using LightningFront.CommonV2.Models.Interfaces.Infos.Base;

namespace ZalbeTro.Models.Interfaces.ControlInfos;

public interface ISpecialGrillInfo : IInfo
{
    /// <summary>
    /// Порядок сортировки
    /// </summary>
    int SortIndex { get; set; }

    string Title { get; set; }

    int Count { get; set; }

    string Background { get; set; }

    List<IModificatorInfo> ModificatorInfos { get; set; }
}
