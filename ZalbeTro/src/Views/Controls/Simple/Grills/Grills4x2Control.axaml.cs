/*
 * Lays out four grill controls and four special grill controls and binds them from an
 * IGrillsViewModel. When the control is activated it subscribes to the view model's UpdatedAt and
 * handles each change on the UI thread. Each change recomputes the control's visibility, then
 * fills the grill slots and the special grill slots by each item's SortIndex.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia.ReactiveUI;
using ZalbeTro.ViewModels.Interfaces.Controls;
using ReactiveUI;

namespace ZalbeTro.Views.Controls.Simple.Grills;

public partial class Grills4x2Control : ReactiveUserControl<IGrillsViewModel>
{
    public Grills4x2Control()
    {
        InitializeComponent();

        // The subscription lives only while the control is activated, because DisposeWith ends it
        // on deactivation.
        this.WhenActivated(disposable =>
        {
            this.WhenAnyValue(x => x.ViewModel.UpdatedAt)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(dt =>
                {
                    // The view model is read from DataContext rather than the ViewModel property,
                    // and any other DataContext type hides the control.
                    if (DataContext is IGrillsViewModel vm)
                    {
                        // Every item with IsVisible set is counted, whatever its SortIndex, and
                        // the count must be exactly four. For example, three or five visible items
                        // hide the control. A null collection gives null == 4, which is false, so
                        // it also hides the control.
                        IsVisible = vm.GrillViewModels?.Where(g => g.IsVisible).Count() == 4;
                        // Clearing the slots keeps a hidden control from holding on to view models
                        // from an earlier update.
                        if (!IsVisible)
                        {
                            if (gcFirst.DataContext is not null)
                                gcFirst.DataContext = null;
                            if (gcSecond.DataContext is not null)
                                gcSecond.DataContext = null;
                            if (gcThird.DataContext is not null)
                                gcThird.DataContext = null;
                            if (gcFourth.DataContext is not null)
                                gcFourth.DataContext = null;
                        }

                        if (IsVisible)
                            if (vm.GrillViewModels is not null)
                                foreach (var gvm in vm.GrillViewModels)
                                    switch (gvm.SortIndex)
                                    {
                                        case 0:
                                            if (gcFirst.DataContext != gvm)
                                                gcFirst.DataContext = gvm;
                                            break;

                                        case 1:
                                            if (gcSecond.DataContext != gvm)
                                                gcSecond.DataContext = gvm;
                                            break;

                                        case 2:
                                            if (gcThird.DataContext != gvm)
                                                gcThird.DataContext = gvm;
                                            break;

                                        case 3:
                                            if (gcFourth.DataContext != gvm)
                                                gcFourth.DataContext = gvm;
                                            break;
                                    }

                        // This is true only when the collection is non-null and has at least one
                        // item.
                        var hasSpecialGrills = vm.SpecialGrillViewModels?.Any() == true;
                        if (!hasSpecialGrills)
                        {
                            if (sgcFirst.DataContext is not null)
                                sgcFirst.DataContext = null;
                            if (sgcSecond.DataContext is not null)
                                sgcSecond.DataContext = null;
                            if (sgcThird.DataContext is not null)
                                sgcThird.DataContext = null;
                            if (sgcFourth.DataContext is not null)
                                sgcFourth.DataContext = null;
                        }

                        // All special slots are reset to hidden on each update, and only slots
                        // claimed by a SortIndex below are shown again. A slot with no match stays
                        // hidden but keeps its last DataContext unless the collection is empty.
                        sgcFirst.IsVisible = sgcSecond.IsVisible = sgcThird.IsVisible = sgcFourth.IsVisible = false;
                        // Special grills are placed only while the whole control is visible, so in
                        // a hidden control they all stay hidden.
                        if (IsVisible && vm.SpecialGrillViewModels is not null)
                            foreach (var sgvm in vm.SpecialGrillViewModels)
                                switch (sgvm.SortIndex)
                                {
                                    case 0:
                                        if (sgcFirst.DataContext != sgvm)
                                            sgcFirst.DataContext = sgvm;
                                        sgcFirst.IsVisible = true;
                                        break;

                                    case 1:
                                        if (sgcSecond.DataContext != sgvm)
                                            sgcSecond.DataContext = sgvm;
                                        sgcSecond.IsVisible = true;
                                        break;

                                    case 2:
                                        if (sgcThird.DataContext != sgvm)
                                            sgcThird.DataContext = sgvm;
                                        sgcThird.IsVisible = true;
                                        break;

                                    case 3:
                                        if (sgcFourth.DataContext != sgvm)
                                            sgcFourth.DataContext = sgvm;
                                        sgcFourth.IsVisible = true;
                                        break;
                                }
                    }
                    else
                    {
                        // The grill and special grill DataContexts are left as they were in this
                        // branch.
                        IsVisible = false;
                    }
                }).DisposeWith(disposable);
        });
    }
}
