/*
 * Holds the display state of one grill row and refreshes it from an info object. Any info that is
 * not a grill info hides the row but keeps its last values.
 */
using System.Reactive;
using System.Reactive.Linq;
using ZalbeTro.Models.Interfaces.ControlInfos;
using ZalbeTro.ViewModels.Interfaces.Controls;
using ZalbeTro.ViewModels.Interfaces.Style;
using LightningFront.CommonV2.Models.Interfaces.Infos.Base;
using ReactiveUI;

namespace ZalbeTro.ViewModels.Controls.Simple
{
    public class GrillViewModel : ReactiveObject, IGrillViewModel
    {
        private string id = string.Empty;
        private int count = 0;
        /// <summary>
        /// Background shown until the first grill info arrives.
        /// </summary>
        private string background = "Gray";
        private bool isVisible;

        public string Id
        {
            get => id;
            set => this.RaiseAndSetIfChanged(ref id, value);
        }

        public string Background
        {
            get => background;
            set => this.RaiseAndSetIfChanged(ref background, value);
        }

        public int Count
        {
            get => count;
            set => this.RaiseAndSetIfChanged(ref count, value);
        }

        public bool IsVisible
        {
            get => isVisible;
            set => this.RaiseAndSetIfChanged(ref isVisible, value);
        }

        public IStyleViewModel Style { get; set; }

        /// <summary>
        /// Key the parent list uses to match this row with incoming infos; changing it raises no
        /// notification.
        /// </summary>
        public int SortIndex { get; set; }

        public GrillViewModel(IStyleViewModel style)
        {
            this.Style = style;
        }

        /// <summary>
        /// A null info also fails the type test, so the parent hides a row by passing null. Unlike
        /// a special row, a grill row stays visible even when its Count is zero.
        /// </summary>
        public void SpecificUpdate(IInfo info)
        {
            if (info is IGrillInfo grillInfo)
            {
                Id = grillInfo.Title;
                SortIndex = grillInfo.SortIndex;
                Count = grillInfo.Count;
                Background = grillInfo.Background;
                IsVisible = true;
            }
            else
            {
                IsVisible = false;
            }
        }
    }
}
