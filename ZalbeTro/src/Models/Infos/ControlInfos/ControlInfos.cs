/*
 * Plain settable data classes behind the control-info interfaces, which InfoHelper fills from the
 * settings and the domain window.
 */
using System.Collections.Generic;
using ZalbeTro.Models.Interfaces.ControlInfos;

namespace ZalbeTro.Models.Infos.ControlInfos;

public class StyleConfigInfo : IStyleConfigInfo
{
    /// <summary>
    /// Colours are kept as the strings given in the settings.
    /// </summary>
    public string EmptyCellsColor { get; set; }

    public string FullCellsColor { get; set; }

    public string Font { get; set; }

    public string FontColor { get; set; }

    public int FontSizeForGrill { get; set; }

    /// <summary>
    /// Filled from the FontSizeRemovedModifiers setting.
    /// </summary>
    public int FontSizeForSpecGrill { get; set; }

    public string FontWeight { get; set; }

    public bool IsActiveTouchscreen { get; set; }

    public bool IsFullScreen { get; set; }

    public string ImageNoFileName { get; set; }

    public int DesiredScreenIndex { get; set; }
}

public class GrillContainerInfo : IGrillContainerInfo
{
    /// <summary>
    /// Either array is null when the window carries no such list.
    /// </summary>
    public IGrillInfo[] Grills { get; set; }

    public ISpecialGrillInfo[] SpecialGrills { get; set; }
}

public class GrillInfo : IGrillInfo
{
    /// <summary>
    /// Slot index taken from the domain item's Index.
    /// </summary>
    public int SortIndex { get; set; }

    public string Title { get; set; }

    public int Count { get; set; }

    public string Background { get; set; }
}

public class SpecialGrillInfo : ISpecialGrillInfo
{
    public int SortIndex { get; set; }

    public string Title { get; set; }

    public int Count { get; set; }

    public string Background { get; set; }

    /// <summary>
    /// Null when the item has no modifier list.
    /// </summary>
    public List<IModificatorInfo> ModificatorInfos { get; set; }
}

public class ModificatorInfo : IModificatorInfo
{
    public string Name { get; set; }

    public bool IsWithout { get; set; }
}
