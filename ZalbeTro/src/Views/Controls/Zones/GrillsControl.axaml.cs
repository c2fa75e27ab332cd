/*
 * Avalonia view that, while active, watches its view model on the UI thread and gives it to the
 * three child layouts G32, G42 and G52 as their DataContext.
 */
using System;
using Avalonia.ReactiveUI;
using ZalbeTro.ViewModels.Interfaces.Controls;
using System.Reactive.Linq;
using ReactiveUI;
using System.Reactive.Disposables;

namespace ZalbeTro.Views.Controls.Zones;

public partial class GrillsControl : ReactiveUserControl<IGrillsViewModel>
{
    public GrillsControl()
    {
        InitializeComponent();
        this.WhenActivated(disposable =>
        {
            // Setting DataContext touches controls, so changes are observed on the main thread;
            // the subscription ends when the view deactivates.
            this.WhenAnyValue(x => x.ViewModel)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(b =>
                {
                    // Binding waits until the view model and both grill collections exist;
                    // otherwise the layouts keep their previous DataContext.
                    if (b?.SpecialGrillViewModels == null || b.GrillViewModels == null) {
                        return;
                    }

                    // All three layouts share the same view model.
                    this.G32.DataContext = b;
                    this.G42.DataContext = b;
                    this.G52.DataContext = b;
                }).DisposeWith(disposable);
        });
    }
}
