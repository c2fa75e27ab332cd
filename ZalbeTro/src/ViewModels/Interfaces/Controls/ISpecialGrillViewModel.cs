/*
 * Gives a special grill three fixed modifier slots, while its info model holds a modifier list of
 * any length.
 */
using ZalbeTro.Models.Interfaces.ControlInfos;
using LightningFront.CommonV2.Models.Interfaces.Infos.Base;

namespace ZalbeTro.ViewModels.Interfaces.Controls;

public interface ISpecialGrillViewModel : IBaseGrillViewModel
{
    IModificatorInfo ModificatorFirst { get; set; }

    IModificatorInfo ModificatorSecond { get; set; }

    IModificatorInfo ModificatorThird { get; set; }

    bool IsVisible { get; set; }

    void SpecificUpdate(IInfo info);
}
