/*
 * Keeps the list of loading components shown on the plugin status panel. ManualUpdate rebuilds the
 * list from each window info, sets whether the panel is visible, and stamps Updated when something
 * may have changed. IsShow and ComponentStatuses raise no notifications themselves, so the change
 * to Updated is the signal views can react to.
 */
using System;
using ZalbeTro.ViewModels.Interfaces.LoadingStatus;
using LightningFront.CommonV2.Models.Interfaces.Infos.WindowInfos.Base;
using LightningFront.CommonV2.ViewModels.Interfaces.Base;
using System.Collections.Generic;
using LoadingStatus.UI.DataTypes;
using ReactiveUI;

namespace ZalbeTro.ViewModels.LoadingStatus
{
    public class PluginStatusViewModel : ReactiveObject, IPluginStatusViewModel
    {
        #region Constructor

        public PluginStatusViewModel()
        {
        }

        #endregion Constructor
        #region Properties

        public bool IsShow { get; set; }

        public DateTime Updated
        {
            get => updated;
            set => this.RaiseAndSetIfChanged(ref updated, value);
        }
        #endregion Properties

        public List<ILoadingComponent> ComponentStatuses { get; set; } = new List<ILoadingComponent>();

        private DateTime updated;

        public void ManualUpdate(IWindowInfoBase info)
        {
            var isNewPluginStatus = false;
            var zalbeTroIsShow = false;
            var newComponentStatuses = new List<ILoadingComponent>();

            // Any other info type, including null, is treated as having no components, which hides
            // the panel.
            if (info is Models.Interfaces.WindowInfos.IWindowInfo zalbeTroWindowInfo)
            {
                if (zalbeTroWindowInfo.PluginStatus != null &&
                    zalbeTroWindowInfo.PluginStatus.ComponentStatuses.Length > 0)
                {
                    zalbeTroIsShow = true;
                    isNewPluginStatus = true;

                    foreach (var zalbeTroInfo in zalbeTroWindowInfo.PluginStatus.ComponentStatuses)
                    {
                        newComponentStatuses.Add(new LoadingComponent
                        {
                            Title = zalbeTroInfo.Title,
                            Status = zalbeTroInfo.Status,
                            Color = zalbeTroInfo.Color,
                            Messages = zalbeTroInfo.Messages
                        });
                    }
                }
                else
                {
                    zalbeTroIsShow = false;
                }
            }

            // Catches changes the non-empty branch cannot flag, such as going from three
            // components to none: the counts differ (3 vs 0) and IsShow drops from true to false.
            // Two empty updates in a row leave Updated alone.
            if (ComponentStatuses.Count != newComponentStatuses.Count || zalbeTroIsShow != IsShow)
            {
                isNewPluginStatus = true;
            }

            ComponentStatuses = newComponentStatuses;
            IsShow = zalbeTroIsShow;

            if (isNewPluginStatus)
            {
                // A non-empty update always refreshes the stamp, even when its contents match the
                // previous list.
                Updated = DateTime.Now;
            }
        }
    }
}
