/*
 * Holds the display state of one special grill row, including up to three modificator slots filled
 * from the info's list, and refreshes it from an info object. The row is shown only while its
 * count is positive. A null or non-matching info hides it.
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
    public class SpecialGrillViewModel : ReactiveObject, ISpecialGrillViewModel
    {
        private string id = string.Empty;
        private int count = 0;
        private string background = "Gray";
        /// <summary>
        /// Three fixed slots instead of a collection, so entries after the third in the info's list
        /// are not shown.
        /// </summary>
        private IModificatorInfo modificatorFirst;
        private IModificatorInfo modificatorSecond;
        private IModificatorInfo modificatorThird;
        private bool isVisible;

        public string Id
        {
            get => id;
            set => this.RaiseAndSetIfChanged(ref id, value);
        }

        public int Count
        {
            get => count;
            set => this.RaiseAndSetIfChanged(ref count, value);
        }

        public string Background
        {
            get => background;
            set => this.RaiseAndSetIfChanged(ref background, value);
        }

        public IModificatorInfo ModificatorFirst
        {
            get => modificatorFirst;
            set => this.RaiseAndSetIfChanged(ref modificatorFirst, value);
        }

        public IModificatorInfo ModificatorSecond
        {
            get => modificatorSecond;
            set => this.RaiseAndSetIfChanged(ref modificatorSecond, value);
        }

        public IModificatorInfo ModificatorThird
        {
            get => modificatorThird;
            set => this.RaiseAndSetIfChanged(ref modificatorThird, value);
        }

        public bool IsVisible
        {
            get => isVisible;
            set => this.RaiseAndSetIfChanged(ref isVisible, value);
        }

        public IStyleViewModel Style { get; set; }

        /// <summary>
        /// Matching key for the parent list; changing it raises no notification.
        /// </summary>
        public int SortIndex { get; set; }

        public SpecialGrillViewModel(IStyleViewModel style)
        {
            this.Style = style;
        }

        public void SpecificUpdate(IInfo info)
        {
            if (info is ISpecialGrillInfo grillInfo)
            {
                Id = grillInfo.Title;
                SortIndex = grillInfo.SortIndex;
                Count = grillInfo.Count;
                Background = grillInfo.Background;
                // Reads the Count just assigned, so a special grill with count 0 is hidden even
                // though its other fields are updated.
                IsVisible = Count > 0;
                // A null list leaves the slots with their previous values. An empty list reaches
                // the default branch and clears all three.
                if (grillInfo.ModificatorInfos is not null)
                {
                    // Example: a list of four entries hits the >= 3 case and fills the slots with
                    // entries 0, 1 and 2, dropping the fourth. A list of two sets the third slot
                    // to null, so a value from an earlier update does not linger.
                    switch (grillInfo.ModificatorInfos.Count)
                    {
                        case 1:
                            ModificatorFirst = grillInfo.ModificatorInfos[0];
                            ModificatorSecond = null;
                            ModificatorThird = null;
                            break;
                        case 2:
                            ModificatorFirst = grillInfo.ModificatorInfos[0];
                            ModificatorSecond = grillInfo.ModificatorInfos[1];
                            ModificatorThird = null;
                            break;
                        case >= 3:
                            ModificatorFirst = grillInfo.ModificatorInfos[0];
                            ModificatorSecond = grillInfo.ModificatorInfos[1];
                            ModificatorThird = grillInfo.ModificatorInfos[2];
                            break;
                        default:
                            ModificatorFirst = null;
                            ModificatorSecond = null;
                            ModificatorThird = null;
                            break;
                    }
                }
            }
            else
            {
                // Only visibility changes here; Id, Count and the modificators keep their last
                // values.
                IsVisible = false;
            }
        }
    }
}
