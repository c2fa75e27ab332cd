/*
 * Holds ordinary and special grill view models in separate arrays, along with an update time.
 * BumpGrill takes an int id, while each grill view model's Id is a string.
 */
using System;
using LightningFront.CommonV2.Models.Interfaces.Infos.WindowInfos.Base;
using LightningFront.CommonV2.ViewModels.Interfaces.Base;

namespace ZalbeTro.ViewModels.Interfaces.Controls;

public interface IGrillsViewModel : IViewModel
{
    IGrillViewModel[] GrillViewModels { get; set; }

    ISpecialGrillViewModel[] SpecialGrillViewModels { get; set; }

    DateTime UpdatedAt { get; set; }

    void BumpGrill(int id, bool isSpecialGrill);

    void ManualUpdate(IWindowInfoBase window);
}
