/*
 * Keeps ILoadingComponent entries in a list, while the matching model holds an array of
 * IComponentStatusInfo. It also has a show flag and an update time, and ManualUpdate takes the
 * window state.
 */
using LightningFront.CommonV2.Models.Interfaces.Infos.WindowInfos.Base;
using LightningFront.CommonV2.ViewModels.Interfaces.Base;
using LoadingStatus.UI.DataTypes;
using System;
using System.Collections.Generic;

namespace ZalbeTro.ViewModels.Interfaces.LoadingStatus
{
    public interface IPluginStatusViewModel : IViewModel
    {
        List<ILoadingComponent> ComponentStatuses { get; set; }

        bool IsShow { get; set; }

        DateTime Updated { get; set; }

        void ManualUpdate(IWindowInfoBase info);
    }
}
