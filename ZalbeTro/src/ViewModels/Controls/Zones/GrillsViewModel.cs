/*
 * Keeps two lists of row view models, grills and special grills, in step with each window info.
 * Rows matched by SortIndex are reused, and new ones are created through the factories.
 * ManualUpdate drives both reconciliations and sets UpdatedAt when either reports a change.
 * BumpGrill sends a bump for a row back through the agent model, but only while the touchscreen
 * flag from the last window is on.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ZalbeTro.Models.Interfaces.ControlInfos;
using ZalbeTro.Models.Interfaces.WindowInfos;
using ZalbeTro.ViewModels.Interfaces.Controls;
using ZalbeTro.ViewModels.Interfaces.Factories;
using LightningFront.CommonV2.Models.Interfaces;
using LightningFront.CommonV2.Models.Interfaces.Infos.WindowInfos.Base;
using ReactiveUI;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using Constants = Brarovo.Front.Api.ObreVex.Common.Helpers.Constants;
using LightningFront.CommonV2.Enums;
using ZalbeTro.Models.Infos.InputInfos;

namespace ZalbeTro.ViewModels.Controls.Zones
{
    public class GrillsViewModel : ReactiveObject, IGrillsViewModel
    {
        private readonly IGrillFactory grillFactory;
        private readonly ISpecialGrillFactory specialGrillFactory;

        /// <summary>
        /// Null until the first window with a grill list arrives; GrillAddOrUpdate treats null as
        /// the signal to build the whole list.
        /// </summary>
        private IGrillViewModel[] grillViewModels;

        public IGrillViewModel[] GrillViewModels
        {
            get => grillViewModels;
            set => this.RaiseAndSetIfChanged(ref grillViewModels, value);
        }

        private ISpecialGrillViewModel[] specialGrillViewModels;

        public ISpecialGrillViewModel[] SpecialGrillViewModels
        {
            get => specialGrillViewModels;
            set => this.RaiseAndSetIfChanged(ref specialGrillViewModels, value);
        }

        /// <summary>
        /// Set to the current time only when a reconciliation returns true. An update that only
        /// refreshes existing rows leaves it unchanged.
        /// </summary>
        private DateTime updatedAt = DateTime.Now;
        public DateTime UpdatedAt
        {
            get => updatedAt;
            set => this.RaiseAndSetIfChanged(ref updatedAt, value);
        }

        private bool isTouchScreenEnabled;

        public bool IsTouchScreenEnabled
        {
            get => isTouchScreenEnabled;
            set => this.RaiseAndSetIfChanged(ref isTouchScreenEnabled, value);
        }

        private protected IAgentModel currentAgent { get; }

        public GrillsViewModel(IAgentModel currentAgentModel, IGrillFactory grillFactory, ISpecialGrillFactory specialGrillFactory)
        {
            currentAgent = currentAgentModel;
            this.grillFactory = grillFactory;
            this.specialGrillFactory = specialGrillFactory;
        }

        public void ManualUpdate(IWindowInfoBase window)
        {
            // A window info that is not an IWindowInfo is ignored, leaving both lists and the
            // touchscreen flag as they were.
            var windowInfo = window as IWindowInfo;

            if (windowInfo is null)
            {
                return;
            }

            // A missing style config turns bumping off.
            IsTouchScreenEnabled = windowInfo.StyleConfig?.IsActiveTouchscreen ?? false;

            // Both results are stored before being tested, so the special list is still reconciled
            // when the grill list reports a change.
            var isGrillsChanged = GrillAddOrUpdate(windowInfo.GrillContainer?.Grills);
            var isSpecialGrillsChanged = SpecialGrillAddOrUpdate(windowInfo.GrillContainer?.SpecialGrills);

            if (isGrillsChanged || isSpecialGrillsChanged)
            {
                UpdatedAt = DateTime.Now;
            }
        }

        /// <summary>
        /// Returns true only when the array is first built or a row had to be created. Reordering
        /// or dropping rows with known SortIndex values returns false. A null list leaves the rows
        /// untouched and returns false.
        /// </summary>
        private bool GrillAddOrUpdate(IGrillInfo[] grillsInfo)
        {
            if (grillsInfo is null)
            {
                return false;
            }
            //Если нет ни одного блюда - создаём и заполняем
            if (GrillViewModels is null)
            {
                var grillViewModelList = new System.Collections.Generic.List<IGrillViewModel>();

                foreach (var data in grillsInfo)
                {
                    var grillViewModel = grillFactory.Create();

                    grillViewModel.SpecificUpdate(data);

                    grillViewModelList.Add(grillViewModel);
                }

                GrillViewModels = grillViewModelList.ToArray();

                return true;
            }

            // When the incoming list is at least as long as the current one, or brings a SortIndex
            // no row has, the rows are rebuilt in the incoming order: matched rows are reused and
            // unmatched ones are created. Rows whose SortIndex no longer appears are dropped.
            if (GrillViewModels.Length <= grillsInfo.Length
                || grillsInfo.Any(data => GrillViewModels.All(grill => grill.SortIndex != data.SortIndex)))
            {
                var grillViewModelList = new System.Collections.Generic.List<IGrillViewModel>();
                var isGrillCreated = false;
                foreach (var data in grillsInfo)
                {
                    // Matching is by SortIndex only. If two incoming infos share a SortIndex, both
                    // reuse the same row object, which then appears twice and holds the later
                    // info.
                    var grillViewModel = GrillViewModels.FirstOrDefault(grill => grill.SortIndex == data.SortIndex);
                    //Если блюдо найдено - обновляем
                    if (grillViewModel is not null)
                    {
                        grillViewModel.SpecificUpdate(data);
                        grillViewModelList.Add(grillViewModel);
                    }
                    //Если блюдо не найдено - создаём заполняем
                    else
                    {
                        var newGrillViewModel = grillFactory.Create();
                        newGrillViewModel.SpecificUpdate(data);
                        grillViewModelList.Add(newGrillViewModel);
                        isGrillCreated = true;
                    }
                }

                GrillViewModels = grillViewModelList.ToArray();
                grillViewModelList.Clear();

                return isGrillCreated;
            }
            
            // When the incoming list is shorter and holds no new SortIndex, the row set is kept.
            // A row with no matching SortIndex receives null, which SpecificUpdate turns into a
            // hidden row. For example, with 5 rows and 3 infos, 2 rows become invisible and false
            // is returned.
            foreach (var grillViewModel in GrillViewModels)
            {
                var data = grillsInfo.FirstOrDefault(grill => grill.SortIndex == grillViewModel.SortIndex);

                grillViewModel.SpecificUpdate(data);
            }

            return false;
        }

        /// <summary>
        /// Unlike the grill list, this always rebuilds the array in incoming order and returns true
        /// for any non-null list, so every window carrying special grills updates UpdatedAt. A null
        /// list empties existing rows and returns true only when there were rows to remove.
        /// </summary>
        private bool SpecialGrillAddOrUpdate(ISpecialGrillInfo[] specialGrillsInfo)
        {
            if (specialGrillsInfo is null)
            {
                if (SpecialGrillViewModels?.Any() == true)
                {
                    SpecialGrillViewModels = Array.Empty<ISpecialGrillViewModel>();
                    return true;
                }

                return false;
            }

            var specialGrillViewModelList = new System.Collections.Generic.List<ISpecialGrillViewModel>();

            foreach (var data in specialGrillsInfo)
            {
                // Before the first non-null list the array is null, so the null-conditional yields
                // null and every row is created.
                var specialGrillViewModel = SpecialGrillViewModels
                    ?.FirstOrDefault(grill => grill.SortIndex == data.SortIndex);

                if (specialGrillViewModel is not null)
                {
                    specialGrillViewModel.SpecificUpdate(data);

                    specialGrillViewModelList.Add(specialGrillViewModel);
                }
                else
                {
                    var newSpecialGrillViewModel = specialGrillFactory.Create();
                    newSpecialGrillViewModel.SpecificUpdate(data);
                    specialGrillViewModelList.Add(newSpecialGrillViewModel);
                }
            }

            SpecialGrillViewModels = specialGrillViewModelList.ToArray();

            return true;
        }

        /// <summary>
        /// id is the row's SortIndex, not its Id string, and isSpecialGrill tells which list the
        /// row belongs to. The call is ignored while the touchscreen flag is off.
        /// </summary>
        public void BumpGrill(int id, bool isSpecialGrill)
        {
            if (!this.IsTouchScreenEnabled)
            {
                return;
            }
            // When the agent model is AgentModel, SendAction copies Id, SortIndex and IsSpecGrill
            // into a BumpInput for the agent.
            IBumpInfo operation = new BumpInfo
            {
                Id = Constants.IdOperations.Bump,
                Type = InputType.Bump,
                SortIndex = id,
                IsSpecGrill = isSpecialGrill
            };

            currentAgent.SendAction(operation);
        }
    }
}
