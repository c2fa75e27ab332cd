using LightningFront.CommonV2.Models.Interfaces.Infos.InputInfos;

namespace ZalbeTro.Models.Interfaces.ControlInfos;

/// <summary>
/// Bump input carrying a sort position and the special grill flag.
/// </summary>
public interface IBumpInfo : IInputInfo
{
    /// <summary>
    /// Порядок сортировки
    /// </summary>
    int SortIndex { get; set; }

    /// <summary>
    /// Special grill flag.
    /// </summary>
    bool IsSpecGrill { get; set; }
}
