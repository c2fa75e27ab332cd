/*
 * Shows a five-slot grill layout only when the view model holds at least five visible grills, and
 * places each grill and special-grill view model into a fixed child control chosen by its
 * SortIndex. One subscription is created when the control activates and disposed when it
 * deactivates. It reruns the whole visibility and slot assignment each time UpdatedAt changes.
 * Slots are set to a null DataContext when the layout hides or when there are no special grills,
 * so child controls drop their old models.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.ReactiveUI;
using ZalbeTro.ViewModels.Interfaces.Controls;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;

namespace ZalbeTro.Views.Controls.Simple.Grills
{
    public partial class Grills5x2Control : ReactiveUserControl<IGrillsViewModel>
    {
        public Grills5x2Control()
        {
            this.InitializeComponent();

            this.WhenActivated(disposable =>
            {
                // ObserveOn moves the handler to the UI thread because it sets DataContext and
                // IsVisible on controls, whatever thread raised the UpdatedAt change.
                this.WhenAnyValue(x => x.ViewModel.UpdatedAt)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(dt =>
                    {
                        // The handler reads the control's current DataContext and ignores the
                        // emitted value; without a grills view model the control hides and leaves
                        // every slot untouched.
                        if (!(DataContext is IGrillsViewModel grillsViewModel))
                        {
                            IsVisible = false;
                            return;
                        }

                        // If GrillViewModels is null, the lifted comparison null >= 5 is false and
                        // the control hides. With 4 visible grills it hides; with 5 or 6 it shows,
                        // though only SortIndex 0 to 4 ever reach a slot.
                        IsVisible =
                            grillsViewModel.GrillViewModels?.Count(v => v.IsVisible) >= 5;

                        if (!IsVisible)
                        {
                            // Each null check means DataContext is written only when it actually
                            // changes.
                            if (gcFirst.DataContext != null)
                                gcFirst.DataContext = null;

                            if (gcSecond.DataContext != null)
                                gcSecond.DataContext = null;

                            if (gcThird.DataContext != null)
                                gcThird.DataContext = null;

                            if (gcFourth.DataContext != null)
                                gcFourth.DataContext = null;

                            if (gcFifth.DataContext != null)
                                gcFifth.DataContext = null;
                        }

                        if (IsVisible && grillsViewModel.GrillViewModels != null)
                        {
                            // Every grill is considered, visible or not, so a hidden grill with an
                            // index from 0 to 4 still fills its slot. Indexes outside that range
                            // are skipped, and when two grills share an index the later one in
                            // enumeration order wins.
                            foreach (var viewModel in grillsViewModel.GrillViewModels)
                            {
                                switch (viewModel.SortIndex)
                                {
                                    case 0:
                                        if (gcFirst.DataContext != viewModel)
                                            gcFirst.DataContext = viewModel;
                                        break;
                                    case 1:
                                        if (gcSecond.DataContext != viewModel)
                                            gcSecond.DataContext = viewModel;
                                        break;
                                    case 2:
                                        if (gcThird.DataContext != viewModel)
                                            gcThird.DataContext = viewModel;
                                        break;
                                    case 3:
                                        if (gcFourth.DataContext != viewModel)
                                            gcFourth.DataContext = viewModel;
                                        break;
                                    case 4:
                                        if (gcFifth.DataContext != viewModel)
                                            gcFifth.DataContext = viewModel;
                                        break;
                                }
                            }
                        }

                        // The != true test treats a null collection like an empty one, because the
                        // lifted Any() result is then null rather than true.
                        if (grillsViewModel.SpecialGrillViewModels?.Any() != true)
                        {
                            if (sgcFirst.DataContext != null)
                                sgcFirst.DataContext = null;

                            if (sgcSecond.DataContext != null)
                                sgcSecond.DataContext = null;

                            if (sgcThird.DataContext != null)
                                sgcThird.DataContext = null;

                            if (sgcFourth.DataContext != null)
                                sgcFourth.DataContext = null;

                            if (sgcFifth.DataContext != null)
                                sgcFifth.DataContext = null;
                        }

                        // Every special slot is hidden first and only slots matched below are
                        // shown again. A slot whose index is no longer present stays hidden but,
                        // when the collection is non-empty, keeps its previous DataContext.
                        sgcFirst.IsVisible =
                            sgcSecond.IsVisible =
                                sgcThird.IsVisible =
                                    sgcFourth.IsVisible =
                                        sgcFifth.IsVisible = false;

                        // While the main layout is hidden, special slots stay hidden even when
                        // special grills exist.
                        if (!IsVisible || grillsViewModel.SpecialGrillViewModels == null)
                            return;

                        // Uses the same SortIndex mapping as the grills, and also shows each slot
                        // it fills.
                        foreach (var viewModel in grillsViewModel.SpecialGrillViewModels)
                        {
                            switch (viewModel.SortIndex)
                            {
                                case 0:
                                    if (sgcFirst.DataContext != viewModel)
                                        sgcFirst.DataContext = viewModel;

                                    sgcFirst.IsVisible = true;
                                    break;
                                case 1:
                                    if (sgcSecond.DataContext != viewModel)
                                        sgcSecond.DataContext = viewModel;

                                    sgcSecond.IsVisible = true;
                                    break;
                                case 2:
                                    if (sgcThird.DataContext != viewModel)
                                        sgcThird.DataContext = viewModel;

                                    sgcThird.IsVisible = true;
                                    break;
                                case 3:
                                    if (sgcFourth.DataContext != viewModel)
                                        sgcFourth.DataContext = viewModel;

                                    sgcFourth.IsVisible = true;
                                    break;
                                case 4:
                                    if (sgcFifth.DataContext != viewModel)
                                        sgcFifth.DataContext = viewModel;

                                    sgcFifth.IsVisible = true;
                                    break;
                            }
                        }
                    })
                    .DisposeWith(disposable);
            });
        }
    }
}
