/*
 * Adds a visibility flag and an update from a single info object to the grill base.
 */
using LightningFront.CommonV2.Models.Interfaces.Infos.Base;

namespace ZalbeTro.ViewModels.Interfaces.Controls;

public interface IGrillViewModel : IBaseGrillViewModel
{
    bool IsVisible { get; set; }

    void SpecificUpdate(IInfo info);
}
