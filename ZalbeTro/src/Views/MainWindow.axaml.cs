using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia.Input;
using Avalonia.ReactiveUI;
using LightningFront.CommonV2.Services.Interfaces;
using ReactiveUI;
using Splat;
using ZalbeTro.ViewModels.Interfaces;

namespace ZalbeTro.Views;

/// <summary>
/// Shows the loading status while it is not complete, the connection error while there is one,
/// otherwise the grills with the footer; the old-orders popup goes over all of them.
/// </summary>
public partial class MainWindow : ReactiveWindow<IZalbeTroViewModel>
{
    public MainWindow()
    {
        InitializeComponent();

        this.WhenActivated(disposable =>
        {
            // The loading status raises only Updated, so IsShow and the list are read again on it.
            this.WhenAnyValue(x => x.ViewModel.PluginStatus.Updated, x => x.ViewModel.HasError)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    pnlLoading.IsVisible = ViewModel.PluginStatus.IsShow;
                    icComponents.ItemsSource = ViewModel.PluginStatus.ComponentStatuses;
                    pnlGrills.IsVisible = !ViewModel.PluginStatus.IsShow && !ViewModel.HasError;
                })
                .DisposeWith(disposable);

            this.WhenAnyValue(x => x.ViewModel.IsNeedPlaySound)
                .Where(play => play)
                .Subscribe(_ => Locator.Current.GetService<ISoundPlayerService>()?.PlaySound())
                .DisposeWith(disposable);
        });

        KeyDown += (_, e) => ViewModel?.SendKeyAction(e);
        Closed += (_, _) => ViewModel?.OnClosed();
    }

    private void Popup_OnTapped(object sender, TappedEventArgs e)
    {
        ViewModel?.CloseOldOrdersError();
    }
}
