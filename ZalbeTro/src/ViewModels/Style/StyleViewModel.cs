/*
 * Holds the shared visual settings that grill views bind to: cell and font colors, font family,
 * weight and sizes, touchscreen and full-screen flags, an image and a target screen index. Every
 * property raises a change notification. The defaults declared on the fields apply until
 * ManualUpdate receives a window info carrying a style config, which then overwrites them in a
 * fixed order.
 */
using System;
using System.IO;
using Avalonia;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using ZalbeTro.Models.Interfaces.WindowInfos;
using ZalbeTro.ViewModels.Interfaces.Style;
using LightningFront.CommonV2.Models.Interfaces.Infos.WindowInfos.Base;
using LightningFront.CommonV2.ViewModels.Interfaces.Base;
using ReactiveUI;

namespace ZalbeTro.ViewModels.Style
{
    public class StyleViewModel : ReactiveObject, IStyleViewModel
    {
        #region Constructor

        public StyleViewModel()
        {
        }

        #endregion Constructor
        #region Properties

        public string EmptyCellsColor
        {
            get => emptyCellsColor;
            set => this.RaiseAndSetIfChanged(ref emptyCellsColor, value);
        }
        
        public string FullCellsColor
        {
            get => fullCellsColor;
            set => this.RaiseAndSetIfChanged(ref fullCellsColor, value);
        }

        public FontFamily FontFamily
        {
            get => fontFamily;
            set => this.RaiseAndSetIfChanged(ref fontFamily, value);
        }

        public FontWeight FontWeight
        {
            get => fontWeight;
            set => this.RaiseAndSetIfChanged(ref fontWeight, value);
        }

        public string FontColor
        {
            get => fontColor;
            set => this.RaiseAndSetIfChanged(ref fontColor, value);
        }

        public int ProductsFontSize
        {
            get => productsFontSize;
            set => this.RaiseAndSetIfChanged(ref productsFontSize, value);
        }

        /// <summary>
        /// Filled from the config's special-grill font size, while ProductsFontSize comes from the
        /// grill font size.
        /// </summary>
        public int FontSizeRemovedModifier
        {
            get => fontSizeRemovedModifier;
            set
            {
                this.RaiseAndSetIfChanged(ref fontSizeRemovedModifier, value);
                this.RaisePropertyChanged(nameof(WhithoutModifierTextMargin));
            }
        }

        /// <summary>
        /// Shifts text up by a quarter of the removed-modifier font size. For example, size 15
        /// gives 15 / 4 = 3, producing Thickness(1, -3, 0, 3). Its change is raised with
        /// FontSizeRemovedModifier's.
        /// </summary>
        public Thickness WhithoutModifierTextMargin
        {
            get
            {
                // Integer division truncates, so sizes 0 to 3 give no shift and 17 gives 4.
                int shift = FontSizeRemovedModifier / 4;
                return new Thickness(1, shift * -1, 0, shift);
            }
        }

        public bool IsActiveTouchscreen
        {
            get => isActiveTouchscreen;
            set => this.RaiseAndSetIfChanged(ref isActiveTouchscreen, value);
        }

        public bool IsFullScreen
        {
            get => isFullScreen;
            set => this.RaiseAndSetIfChanged(ref isFullScreen, value);
        }

        public Bitmap ImageNo
        {
            get => imageNo;
            set => this.RaiseAndSetIfChanged(ref imageNo, value);
        }

        public int DesiredScreenIndex
        {
            get => desiredScreenIndex;
            set => this.RaiseAndSetIfChanged(ref desiredScreenIndex, value);
        }
        #endregion Properties
        #region Fields

        private string emptyCellsColor = string.Empty;

        private string fullCellsColor = string.Empty;

        private FontFamily fontFamily = new FontFamily("Arial");

        private FontWeight fontWeight = FontWeight.Normal;

        private string fontColor = "Black";

        private int productsFontSize = 15;

        private int fontSizeRemovedModifier = 15;

        /// <summary>
        /// Unlike the other fields, these two flags start true, so they read true before any config
        /// arrives.
        /// </summary>
        private bool isActiveTouchscreen = true;

        private bool isFullScreen = true;

        /// <summary>
        /// Null until a config names an image file.
        /// </summary>
        private Bitmap imageNo;

        private int desiredScreenIndex;

        #endregion Fields

        #region Methods

        public void ManualUpdate(IWindowInfoBase window)
        {
            // Without a style config nothing changes, so the field defaults or the values from the
            // last config stay in force.
            if (window is IWindowInfo zalbeTroWindowInfo
                && zalbeTroWindowInfo.StyleConfig != null)
            {
                EmptyCellsColor = zalbeTroWindowInfo.StyleConfig.EmptyCellsColor;
                FullCellsColor = zalbeTroWindowInfo.StyleConfig.FullCellsColor;
                FontFamily = new FontFamily(zalbeTroWindowInfo.StyleConfig.Font);
                FontColor = zalbeTroWindowInfo.StyleConfig.FontColor;
                ProductsFontSize = zalbeTroWindowInfo.StyleConfig.FontSizeForGrill;
                // Enum.Parse expects a FontWeight member name such as Bold, or a number, and
                // matches case-sensitively. An unknown value throws ArgumentException, and every
                // setting after this line then keeps its old value.
                FontWeight = Enum.Parse<FontWeight>(zalbeTroWindowInfo.StyleConfig.FontWeight);
                FontSizeRemovedModifier = zalbeTroWindowInfo.StyleConfig.FontSizeForSpecGrill;
                IsActiveTouchscreen = zalbeTroWindowInfo.StyleConfig.IsActiveTouchscreen;
                IsFullScreen = zalbeTroWindowInfo.StyleConfig.IsFullScreen;
                // An empty file name keeps the previous image rather than clearing it. The path is
                // relative to the assets folder; the image it replaces is released.
                if (!string.IsNullOrEmpty(zalbeTroWindowInfo.StyleConfig.ImageNoFileName))
                {
                    // The old bitmap is set aside and disposed only after the new one is assigned,
                    // so bindings switch to the new image before the old one is released. If
                    // loading the file throws, the old image stays assigned and is not disposed.
                    var previousImageNo = ImageNo;
                    ImageNo = new Bitmap(Path.Combine(Brarovo.Common.Config.Config.PathToAssets,
                        zalbeTroWindowInfo.StyleConfig.ImageNoFileName));
                    previousImageNo?.Dispose();
                }

                // Stays 0 until a config sets it.
                DesiredScreenIndex = zalbeTroWindowInfo.StyleConfig.DesiredScreenIndex;
            }
        }

        #endregion Methods
    }
}
