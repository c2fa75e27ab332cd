/*
 * Lays out three grill tiles above three special tiles and refreshes them on the UI thread each
 * time the view model's UpdatedAt changes, while the control is active. Each refresh binds every
 * view model whose SortIndex is 0 to 2 to the tile at that index, and hides the special tiles that
 * have none.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia.ReactiveUI;
using ZalbeTro.ViewModels.Interfaces.Controls;
using ReactiveUI;

namespace ZalbeTro.Views.Controls.Simple.Grills;

public partial class Grills3x2Control : ReactiveUserControl<IGrillsViewModel>
{
    /// <summary>
    /// As Grills4x2Control with three columns: shown while at most three grills are visible, grills
    /// in the top row and special grills in the bottom row by SortIndex 0 to 2.
    /// </summary>
    public Grills3x2Control()
    {
        // Must run first, because it creates the named tiles that the refresh uses.
        InitializeComponent();

        this.WhenActivated(disposable =>
        {
            this.WhenAnyValue(x => x.ViewModel.UpdatedAt)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(dt =>
                {
                    if (DataContext is not IGrillsViewModel vm)
                    {
                        IsVisible = false;
                        return;
                    }

                    // A null grill list makes the lifted comparison false, so the control hides.
                    IsVisible = vm.GrillViewModels?.Count(g => g.IsVisible) <= 3;
                    var grills = new[] { gcFirst, gcSecond, gcThird };
                    foreach (var control in grills)
                    {
                        // A hidden control releases its grill view models.
                        if (!IsVisible && control.DataContext is not null)
                            control.DataContext = null;
                    }

                    // A tile is rebound only when it holds a different view model.
                    if (IsVisible && vm.GrillViewModels is not null)
                        foreach (var gvm in vm.GrillViewModels.Where(g => g.SortIndex is >= 0 and <= 2))
                            if (grills[gvm.SortIndex].DataContext != gvm)
                                grills[gvm.SortIndex].DataContext = gvm;

                    var specialGrills = new[] { sgcFirst, sgcSecond, sgcThird };
                    foreach (var control in specialGrills)
                    {
                        // Every special tile starts hidden, and DataContext is cleared only when
                        // there are no special view models at all; with specials at 0 and 2,
                        // sgcSecond stays hidden but keeps its old DataContext.
                        if (vm.SpecialGrillViewModels?.Any() != true && control.DataContext is not null)
                            control.DataContext = null;
                        control.IsVisible = false;
                    }

                    if (IsVisible && vm.SpecialGrillViewModels is not null)
                        foreach (var sgvm in vm.SpecialGrillViewModels.Where(g => g.SortIndex is >= 0 and <= 2))
                        {
                            if (specialGrills[sgvm.SortIndex].DataContext != sgvm)
                                specialGrills[sgvm.SortIndex].DataContext = sgvm;
                            specialGrills[sgvm.SortIndex].IsVisible = true;
                        }
                }).DisposeWith(disposable);
        });
    }
}
