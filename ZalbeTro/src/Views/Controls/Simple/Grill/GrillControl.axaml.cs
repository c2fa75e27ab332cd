/*
 * Shows one grill view model as a tile, copying its title, count, background and visibility into
 * the named elements. When the tile is tapped, it asks the list view model of the enclosing grid
 * to bump it. The subscriptions live only while the control is activated, and each applies the
 * newest value on the main thread.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.ReactiveUI;
using ZalbeTro.Logging;
using ZalbeTro.ViewModels.Interfaces.Controls;
using ReactiveUI;

namespace ZalbeTro.Views.Controls.Simple.Grill;

public partial class GrillControl : ReactiveUserControl<IGrillViewModel>
{
    public GrillControl()
    {
        InitializeComponent();
        // The layout's grill list is inherited as DataContext first, and ViewModel follows a later
        // DataContext only while the two were equal, so the tile takes its view model here.
        DataContextChanged += (_, _) => ViewModel = DataContext as IGrillViewModel;

        // Subscriptions made here belong to the activation scope, so they are disposed when the
        // control is deactivated.
        this.WhenActivated(disposable =>
        {
            this.WhenAnyValue(x => x.ViewModel.Id)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(i =>
                {
                    tbTitle.Text = i;
                })
                .DisposeWith(disposable);

            this.WhenAnyValue(x => x.ViewModel.Count)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(c =>
                {
                    tbCount.Text = Convert.ToString(c);
                })
                .DisposeWith(disposable);

            this.WhenAnyValue(x => x.ViewModel.Background)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(b =>
                {
                    try
                    {
                        // A value that cannot be parsed throws, and the tile keeps its previous
                        // background.
                        grBlock.Background = Brush.Parse(b);
                    }
                    catch (Exception ex)
                    {
                        // If no logger is set, the error is dropped silently.
                        LorneTor.Logger?.Error(ex.Message);
                    }
                })
                .DisposeWith(disposable);

            this.WhenAnyValue(x => x.ViewModel.IsVisible)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(v =>
                {
                    IsVisible = v;
                })
                .DisposeWith(disposable);
        });
    }

    private void InputElement_OnTapped(object sender, TappedEventArgs e)
    {
        if (DataContext is not IGrillViewModel viewModel) return;
        // Only the direct parent is checked, so a tile wrapped in another panel ignores taps.
        if (Parent is not Grid grid) return;
        if (grid.DataContext is not IGrillsViewModel grills) return;

        grills.BumpGrill(viewModel.SortIndex, false);
    }
}
