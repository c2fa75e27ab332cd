/*
 * Acts as the main screen's view model, driven by window infos that the agent model raises through
 * its Event, which the constructor routes to Update. Update either shows an error with retry text
 * or forwards the info to the style, grills and footer view models. It then handles a timed
 * old-orders message and always refreshes the plugin status. A one-shot timer closes the timed
 * message, and its callback is guarded by a Guid token, so a later hide turns a pending callback
 * into a no-op. User actions (window closing, the Space key, LetsGo arguments and closing the
 * old-orders message) go back to the agent as input infos.
 */
using System;
using System.Threading;
using Avalonia.Input;
using ZalbeTro.Models.Infos.InputInfos;
using ZalbeTro.Models.Interfaces.WindowInfos;
using ZalbeTro.ViewModels.Interfaces;
using ZalbeTro.ViewModels.Interfaces.Controls;
using ZalbeTro.ViewModels.Interfaces.LoadingStatus;
using ZalbeTro.ViewModels.Interfaces.Style;
using LightningFront.CommonV2.Enums;
using LightningFront.CommonV2.Models.Interfaces;
using LightningFront.CommonV2.Models.Interfaces.Infos.InputInfos;
using LightningFront.CommonV2.Models.Interfaces.Infos.WindowInfos.Base;
using ReactiveUI;
using Brarovo.Front.Api.ObreVex.Common.Interfaces;
using Brarovo.Common.Logging.Interfaces;
using Splat;
using IdOperations = Brarovo.Front.Api.ObreVex.Common.Helpers.Constants.IdOperations;

namespace ZalbeTro.ViewModels
{
    public class ZalbeTroViewModel : ReactiveObject, IZalbeTroViewModel
    {
        #region Fields

        private string errorMessage;

        private int tryCount;

        private string tryCountMessage;

        private bool tryCountMessageVisible;

        private int maxAttempts;

        private bool isPerLoading;

        private bool hasError;

        private IStyleViewModel style;

        private IGrillsViewModel grills;

        private IFooterViewModel footer;

        private bool isNeedPlaySound;

        private IPluginStatusViewModel pluginStatus;

        #endregion Fields
        #region Properties

        public string ErrorMessage
        {
            get => errorMessage;
            set => this.RaiseAndSetIfChanged(ref errorMessage, value);
        }

        public int TryCount
        {
            get => tryCount;
            set => this.RaiseAndSetIfChanged(ref tryCount, value);
        }

        public string TryCountMessage
        {
            get => tryCountMessage;
            set => this.RaiseAndSetIfChanged(ref tryCountMessage, value);
        }

        public bool TryCountMessageVisible
        {
            get => tryCountMessageVisible;
            set => this.RaiseAndSetIfChanged(ref tryCountMessageVisible, value);
        }

        public int MaxAttempts
        {
            get => maxAttempts;
            set => this.RaiseAndSetIfChanged(ref maxAttempts, value);
        }

        public bool IsPerLoading
        {
            get => isPerLoading;
            set => this.RaiseAndSetIfChanged(ref isPerLoading, value);
        }

        public bool HasError
        {
            get => hasError;
            set => this.RaiseAndSetIfChanged(ref hasError, value);
        }

        public IStyleViewModel Style
        {
            get => style;
            set => this.RaiseAndSetIfChanged(ref style, value);
        }

        public IGrillsViewModel Grills
        {
            get => grills;
            set => this.RaiseAndSetIfChanged(ref grills, value);
        }


        public IFooterViewModel Footer
        {
            get => footer;
            set => this.RaiseAndSetIfChanged(ref footer, value);
        }

        public bool IsNeedPlaySound
        {
            get => isNeedPlaySound;
            set => this.RaiseAndSetIfChanged(ref isNeedPlaySound, value);
        }

        public IPluginStatusViewModel PluginStatus
        {
            get => pluginStatus;
            set => this.RaiseAndSetIfChanged(ref pluginStatus, value);
        }

        #endregion Properties

        private readonly IAgentModel currentAgent;

        /// <summary>
        /// Resolved lazily from the Splat locator and cached; when nothing is registered, the retry
        /// texts fall back to empty strings.
        /// </summary>
        protected static IErrorParser ErrorParser => errorParser ?? (errorParser = Locator.Current.GetService<IErrorParser>());

        private static IErrorParser errorParser;

        private string exceptionMessageWithTimer;

        private bool showingOldOrdersError;

        private bool showingErrorWithTimer;

        public string ExceptionMessageWithTimer
        {
            get => exceptionMessageWithTimer;
            set => this.RaiseAndSetIfChanged(ref exceptionMessageWithTimer, value);
        }
        public bool ShowingOldOrdersError
        {
            get => showingOldOrdersError;
            set => this.RaiseAndSetIfChanged(ref showingOldOrdersError, value);
        }

        public bool ShowingErrorWithTimer
        {
            get => showingErrorWithTimer;
            set => this.RaiseAndSetIfChanged(ref showingErrorWithTimer, value);
        }
        protected static ILog Logger => logger ?? (logger = Locator.Current.GetService<ILog>());
        private static ILog logger;
        private Timer errorTimer;

        /// <summary>
        /// Token of the current timed message; replacing it makes any callback already scheduled
        /// with an older token do nothing.
        /// </summary>
        private Guid? timerId;
        #region Constructors

        public ZalbeTroViewModel(
            IAgentModel agent,
            IStyleViewModel style,
            IGrillsViewModel grills,
            IFooterViewModel footer,
            IPluginStatusViewModel pluginStatus)
        {
            Style = style;
            Footer = footer;
            Grills = grills;
            PluginStatus = pluginStatus;
            currentAgent = agent;
            // The agent must be non-null, as it is dereferenced here; from now on every event it
            // raises calls Update.
            currentAgent.Event += Update;
            // Stays true until the first Update, whichever branch that call takes.
            IsPerLoading = true;
        }

        ~ZalbeTroViewModel()
        {
            currentAgent.Event -= Update;
            errorTimer?.Dispose();
        }

        #endregion Constructors

        #region Methods

        public void Update(IWindowInfoBase window)
        {
            // A null window or a blank exception message falls to the normal branch.
            if (!string.IsNullOrWhiteSpace(window?.ExceptionMessage))
            {
                ErrorMessage = window.ExceptionMessage;
                TryCount = window.TryCount;
                MaxAttempts = window.MaxAttempts;
                HasError = true;
                IsPerLoading = false;
                // With retries under way, e.g. TryCount 2 of MaxAttempts 5, the parser builds the
                // attempt text and the window's message is kept. With none, the message itself is
                // replaced by what GetRetryText returns for zero counts with its flag set.
                if (TryCount > 0)
                {
                    TryCountMessageVisible = true;
                    TryCountMessage = ErrorParser?.GetRetryText(TryCount, MaxAttempts, false) ?? string.Empty;
                }
                else
                {
                    TryCountMessageVisible = false;
                    ErrorMessage = ErrorParser?.GetRetryText(0, 0, true) ?? string.Empty;
                }
            }
            else
            {
                // Only here do the style, grills and footer view models receive the window info;
                // during an error they keep showing their last state.
                HasError = false;
                TryCount = window?.TryCount ?? 0;
                Style.ManualUpdate(window);
                Grills.ManualUpdate(window);
                Footer.ManualUpdate(window);
                if (window is IWindowInfo zalbeTroWindowInfo)
                {
                    // Left unchanged when the info is not an IWindowInfo.
                    IsNeedPlaySound = zalbeTroWindowInfo.IsNeedPlaySound;
                }

                if (IsPerLoading)
                {
                    IsPerLoading = false;
                }
            }

            if (window is IWindowInfo windowInfo)
            {
                // Opens only when both flags are set and no timed message is shown yet, so
                // repeated infos with the same flags do not restart the timer.
                if (windowInfo.ErrorWithTimer != null
                    && windowInfo.ErrorWithTimer.ShowingOldOrdersError
                    && windowInfo.ErrorWithTimer.ShowingErrorWithTimer
                    && !ShowingErrorWithTimer)
                {
                    Logger?.Info("Open error old orders message");

                    ShowingErrorWithTimer = true;
                    ShowingOldOrdersError = true;

                    timerId = Guid.NewGuid();

                    // A blank message from the window info falls back to a fixed default text.
                    ExceptionMessageWithTimer = string.IsNullOrWhiteSpace(windowInfo.ErrorWithTimer.MessageErrorWithTimer)
                        ? "Имеются неполученные заказы!"
                        : windowInfo.ErrorWithTimer.MessageErrorWithTimer;

                    // The timeout is given in seconds, e.g. 30 becomes a 30000 ms delay, and a
                    // period of 0 makes the timer fire once. The callback runs on a thread-pool
                    // thread and compares its captured token with the current one before closing.
                    errorTimer = new Timer(id =>
                    {
                        if (timerId == id as Guid?)
                        {
                            CloseOldOrdersError();
                        }
                    }, timerId, windowInfo.ErrorWithTimer.OldOrdersMessageTimeout * 1000, 0);
                }

                // When the agent reports the old-orders error gone, the local flag is cleared so
                // the timer callback no longer sends a close command. ShowingErrorWithTimer stays
                // true until a hide request arrives.
                if (windowInfo.ErrorWithTimer != null && !windowInfo.ErrorWithTimer.ShowingOldOrdersError
                                                      && ShowingOldOrdersError)
                {
                    ShowingOldOrdersError = false;
                }

                if (windowInfo.ErrorWithTimer != null && windowInfo.ErrorWithTimer.HidingErrorWithTimer
                                                      && ShowingErrorWithTimer)
                {
                    Logger?.Info("Close error with timer message");
                    // A fresh token is set before the timer is disposed, so a callback that is
                    // already running sees a mismatch and does nothing.
                    timerId = Guid.NewGuid();
                    ShowingErrorWithTimer = false;
                    errorTimer?.Dispose();
                }
            }


            // Runs on every call, in both the error and the normal branch.
            PluginStatus.ManualUpdate(window);
        }

        /// <summary>
        /// Reports window closing to the agent, which then stops.
        /// </summary>
        public void OnClosed()
        {
            IInputInfo windowClosed = new InputInfo
            {
                Type = InputType.GraphicClosing
            };
            currentAgent.SendAction(windowClosed);
        }

        public void LetsGo(string argument)
        {
            currentAgent.LetsGo(argument);
        }

        public void SendKeyAction(KeyEventArgs e)
        {
            KeyClickAction(e.Key);
        }

        private void KeyClickAction(Key key)
        {
            // Only Space is handled, sending the StartAdditionalScreen command to the agent; every
            // other key is ignored.
            switch (key)
            {
                case Key.Space:
                    IInputInfo keyInfo = new KeyInfo
                    {
                        Type = InputType.OpCommand,
                        Id = IdOperations.StartAdditionalScreen
                    };
                    currentAgent.SendAction(keyInfo);
                    break;
            }
        }

        public void CloseOldOrdersError()
        {
            // Returns without sending when the agent has already cleared the error, which also
            // keeps a late timer callback from sending anything.
            if (!ShowingOldOrdersError)
            {
                return;
            }

            IInputInfo closeOldOrdersError = new CommandInfo
            {
                Id = IdOperations.CloseOldOrdersError,
                Type = InputType.OpCommand
            };
            currentAgent.SendAction(closeOldOrdersError);
        }

        #endregion Methods
    }
}
