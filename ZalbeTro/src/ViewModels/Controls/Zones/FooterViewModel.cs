/*
 * Shows a running clock and a status strip for the current screen. The constructor subscribes to
 * the tick event of a timer service, which is resolved once from the Splat locator and shared by
 * all instances, and each tick rewrites Time. The finalizer removes that subscription.
 * ManualUpdate is called with the latest window info and copies its title, touchscreen flag,
 * data-exchange flag and warning text into properties that raise change notifications for
 * bindings.
 */
using System;
using LightningFront.CommonV2.Models.Interfaces.Infos.WindowInfos.Base;
using LightningFront.CommonV2.ViewModels.Interfaces.Base;
using LightningFront.CommonV2.Services.Interfaces;
using Splat;
using ZalbeTro.ViewModels.Interfaces.Controls;
using ZalbeTro.Models.Interfaces.WindowInfos;
using ReactiveUI;

namespace ZalbeTro.ViewModels.Controls.Zones
{
    public class FooterViewModel : ReactiveObject, IFooterViewModel
    {
        #region Properties

        public string Time
        {
            get => time;
            set => this.RaiseAndSetIfChanged(ref time, value);
        }

        public string ScreenTitle
        {
            get => screenTitle;
            set => this.RaiseAndSetIfChanged(ref screenTitle, value);
        }

        public bool IsOn
        {
            get => isOn;
            set => this.RaiseAndSetIfChanged(ref isOn, value);
        }

        public bool UhcDataExchangeEnabled
        {
            get => uhcDataExchangeEnabled;
            set => this.RaiseAndSetIfChanged(ref uhcDataExchangeEnabled, value);
        }

        public bool ShowWarning
        {
            get => showWarning;
            set => this.RaiseAndSetIfChanged(ref showWarning, value);
        }

        public string WarningMessage
        {
            get => warningMessage;
            set => this.RaiseAndSetIfChanged(ref warningMessage, value);
        }

        #endregion Properties

        #region Constructors

        public FooterViewModel()
        {
            StartTimers();
        }

        /// <summary>
        /// Skips unsubscribing when no timer service was ever resolved, because the constructor
        /// then never attached the handler.
        /// </summary>
        ~FooterViewModel()
        {
            if (TimerService == null)
            {
                return;
            }

            TimerService.TickHandler -= TimerServiceOnTickHandler;
        }

        #endregion Constructors

        #region Methods

        private void TimerServiceOnTickHandler(object sender, EventArgs e)
        {
            // Uses 24-hour hours, minutes and seconds, e.g. 14:05:09; until the first tick the
            // field's initial 00:00:00 is shown.
            Time = DateTime.Now.ToString("HH:mm:ss");
        }

        public void ManualUpdate(IWindowInfoBase window)
        {
            // Window infos of any other type are ignored, so every footer property keeps its
            // previous value.
            if (window is IWindowInfo zalbeTroWindowInfo)
            {
                ScreenTitle = zalbeTroWindowInfo.Window;
                // A missing style config reads as off rather than throwing.
                IsOn = zalbeTroWindowInfo.StyleConfig?.IsActiveTouchscreen ?? false;
                UhcDataExchangeEnabled = zalbeTroWindowInfo.UhcDataExchangeEnabled;
                ShowWarning = zalbeTroWindowInfo.ShowWarning;
                WarningMessage = zalbeTroWindowInfo.WarningMessage;
            }
        }

        #endregion Methods

        #region Fields

        private string time = "00:00:00";

        private string screenTitle = string.Empty;

        private bool isOn;

        private bool uhcDataExchangeEnabled;

        private bool showWarning;

        private string warningMessage;

        /// <summary>
        /// While nothing is registered, the locator is queried again on each access, since only a
        /// non-null result is cached.
        /// </summary>
        protected static ITimerService TimerService => timerService ?? (timerService = Locator.Current.GetService<ITimerService>());

        private static ITimerService timerService;
        #endregion Fields

        private void StartTimers()
        {
            if (TimerService == null)
            {
                return;
            }

            TimerService.TickHandler += TimerServiceOnTickHandler;
        }
    }
}
