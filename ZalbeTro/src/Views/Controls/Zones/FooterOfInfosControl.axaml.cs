/*
 * Mirrors footer view model properties onto named controls: time, screen title, on/off and
 * exchange indicators, and a warning. Subscriptions are created on activation and disposed when
 * that activation ends.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using ZalbeTro.ViewModels.Interfaces.Controls;
using ReactiveUI;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace ZalbeTro.Views.Controls.Zones
{
	public partial class FooterOfInfosControl : ReactiveUserControl<IFooterViewModel>
	{
		public FooterOfInfosControl()
		{
			InitializeComponent();
			this.WhenActivated(disposable =>
			{

				// WhenAnyValue emits the current value at once and then each change; ObserveOn
				// moves every control write onto the UI thread.
				this.WhenAnyValue(x => x.ViewModel.Time)
					.ObserveOn(RxApp.MainThreadScheduler)
					.Subscribe(b => lbTime.Content = b)
					.DisposeWith(disposable);


				this.WhenAnyValue(x => x.ViewModel.ScreenTitle)
					.ObserveOn(ReactiveUI.RxApp.MainThreadScheduler)
					.Subscribe(b => lbScreenName.Content = b)
					.DisposeWith(disposable);

				this.WhenAnyValue(x => x.ViewModel.IsOn)
					.ObserveOn(ReactiveUI.RxApp.MainThreadScheduler)
					.Subscribe(b =>
					{
						// Setting opposite visibility keeps exactly one of the two indicators
						// shown.
						vbIsOf.IsVisible = !b;
						vbIsOn.IsVisible = b;
					})
					.DisposeWith(disposable);

				this.WhenAnyValue(x => x.ViewModel.UhcDataExchangeEnabled)
					.ObserveOn(ReactiveUI.RxApp.MainThreadScheduler)
					.Subscribe(b =>
					{
						// Same pairing here: exactly one exchange indicator is visible.
						uhcExchangeDisabled.IsVisible = !b;
						uhcExchangeEnabled.IsVisible = b;
					})
					.DisposeWith(disposable);

				this.WhenAnyValue(x => x.ViewModel.ShowWarning)
					.ObserveOn(ReactiveUI.RxApp.MainThreadScheduler)
					.Subscribe(b =>
					{
						// The text and its panel share one flag; each is written only when it
						// differs.
						if (tbWarningMessage.IsVisible != b)
						{
							tbWarningMessage.IsVisible = b;
						}

						if (pnlWarningMessage.IsVisible != b)
						{
							pnlWarningMessage.IsVisible = b;
						}
					})
					.DisposeWith(disposable);

				this.WhenAnyValue(x => x.ViewModel.WarningMessage)
					.ObserveOn(ReactiveUI.RxApp.MainThreadScheduler)
					.Subscribe(b =>
					{
						// Ordinal comparison, so an equal repeated value causes no write.
						if (!string.Equals(tbWarningMessage.Text, b, StringComparison.Ordinal))
						{
							tbWarningMessage.Text = b;
						}
					})
					.DisposeWith(disposable);

			});
		}
	}
}
