/*
 * Groups the ordinary and special grill descriptions as two separate arrays.
 */
using LightningFront.CommonV2.Models.Interfaces.Infos.Base;

namespace ZalbeTro.Models.Interfaces.ControlInfos;

public interface IGrillContainerInfo : IInfo
{
    IGrillInfo[] Grills { get; set; }

    ISpecialGrillInfo[] SpecialGrills { get; set; }
}
