/*
 * Backs a dialog where the user picks which spirometry parameters a table shows and in what order.
 * The row list is built lazily from two stored settings, the selected codes and the order, whose
 * keys come from the subclass's ParameterTableEnum. Reordering arrives as MoveParameterTo and
 * ListItemDragAndDrop events from the event center, and each row's checkbox defers to
 * CanUncheckParameter. UsingDefaultSettings picks the save path: null writes nothing, true resets
 * both settings to defaults, and false stores the current list. The constructor subscribes to the
 * events, and UnsubscribeFromEvents must be called to detach them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BradeRio;
using DrataRa.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Views;
using DrataRa.Services;
using DrataRa.Properties;

namespace DrataRa.ViewModels
{
    public abstract class BaseParametersCustomizerViewModel : DesertViewModel
    {
        private ObservableCollection<CustomizableParameterViewModel> _spirometryParametersItems;        
        protected CustomizableParameterViewModel selectedItem;

        public abstract ParameterTableEnum ParameterTableEnum { get; }        

        /// <summary>
        /// Nine codes, in display order, used in place of the stored FVC order when the
        /// FVC-only-calculated results are hidden.
        /// </summary>
        private readonly List<ParameterCode> basicParameters = new()
        {
            ParameterCode.FVC, ParameterCode.FEV1, ParameterCode.PEF,
            ParameterCode.FEV1FVC, ParameterCode.FEF2575, ParameterCode.FEV075,
            ParameterCode.FEV1FVC_LLN, ParameterCode.FEF25,
            ParameterCode.VEXT
        };

        public BaseParametersCustomizerViewModel(TrialTypeCode trialType, Session session)
        {
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.MoveParameterTo, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ListItemDragAndDrop, this);

            // InitializeViewModel is virtual and runs before TrialType and SessionSpiro are
            // assigned, so an override sees them unset.
            InitializeViewModel();            
            TrialType = trialType;

            // Any other session type leaves SessionSpiro null, which turns off the ESI and FEF0212
            // handling on both load and save.
            if (session is SessionSpiro sessionSpiro)
            {
                SessionSpiro = sessionSpiro;
            }
        }

        internal void UnsubscribeFromEvents()
        {
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.MoveParameterTo, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.ListItemDragAndDrop, this);
        }

        protected virtual void InitializeViewModel()
        {
            CancelCommand = new SimpleCommand(() =>
            {
                PopupUtility.ClosePopup();
            });

            ConfirmCommand = new SimpleCommand(SaveParameters);

            ResetToDefaultCommand = new RelayCommand(ResetToDefault);
        }

        private TrialTypeCode TrialType { get; set; }

        private SessionSpiro SessionSpiro { get; set; }

        public SimpleCommand CancelCommand { get; private set; }

        public SimpleCommand ConfirmCommand { get; private set; }

        public RelayCommand ResetToDefaultCommand { get; private set; }

        public ObservableCollection<CustomizableParameterViewModel> SpirometryParametersItems
        {
            // The list is built on first read, so TrialType and SessionSpiro must already be set
            // by then; the setter notifies only when a different collection is assigned.
            get => _spirometryParametersItems ??= GetParameterViewModels(false);
            set
            {
                if (_spirometryParametersItems != value)
                {
                    _spirometryParametersItems = value;
                    NotifyPropertyChanged(nameof(SpirometryParametersItems));
                }
            }
        }

        /// <summary>
        /// The base returns the live row collection itself, not a copy.
        /// </summary>
        protected virtual ObservableCollection<CustomizableParameterViewModel> ItemsToDeselect => SpirometryParametersItems;

        public virtual CustomizableParameterViewModel SelectedItem
        {
            get => selectedItem;
            set
            {
                if (selectedItem == value) return;

                selectedItem = value;
                NotifyPropertyChanged(nameof(SelectedItem));
            }
        }        

        public bool SelectAllValue
        {
            // All is true for an empty list, so an empty table reads as all selected.
            get => SpirometryParametersItems.All(i => i.IsSelected == true);
            set
            {
                foreach (var item in SpirometryParametersItems)
                {
                    // Selecting applies to every row, while clearing skips rows the subclass keeps
                    // mandatory; each row's own setter applies the same check again.
                    if (value || CanUncheckParameter(item.ParameterCode))
                    {
                        item.IsSelected = value;
                    }
                }

                NotifyPropertyChanged(nameof(SelectAllValue));
            }
        }

        protected SyviVia.Enums.SettingKey OrderSettingKey => ParameterTableEnum.GetOrderSettingKey();
        protected SyviVia.Enums.SettingKey SelectedSettingKey => ParameterTableEnum.GetSelectedSettingKey();

        /// <summary>
        /// Starts null. Building or editing rows sets it to false, and ResetToDefault sets it to
        /// true.
        /// </summary>
        public bool? UsingDefaultSettings { get; set; }

        /// <summary>
        /// This flag is separate from BaseLoadingViewModel's, since this class does not derive from
        /// it, and it notifies on every assignment.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                NotifyPropertyChanged(nameof(IsLoading));
            }
        }

        private bool _isLoading;

        protected virtual void OnParameterCreation(bool isDefault)
        {            
        }

        internal virtual bool CanUncheckParameter(ParameterCode parameterCode) => true;

        protected virtual async Task SaveParameterSettings()
        {
            // Both sets collapse duplicate codes: the first holds only the checked rows and the
            // second holds every row currently listed.
            HashSet<ParameterCode> selectedParameters = SpirometryParametersItems.Where(p => p.IsSelected).Select(p => p.ParameterCode).ToHashSet();
            HashSet<ParameterCode> allParameters = SpirometryParametersItems.Select(p => p.ParameterCode).ToHashSet();
            

            if (SessionSpiro != null && TrialType == TrialTypeCode.FVC)
            {
                // The list shown for an FVC session may have dropped ESI or FEF0212, so they are
                // passed back before writing.
                EnsureParameterCompatibility(selectedParameters, allParameters);
            }

            await SettingService.UpdateSettingAsyncTask(SelectedSettingKey, false, selectedParameters.ToArray());
            await SettingService.UpdateSettingAsyncTask(OrderSettingKey, false, allParameters.ToArray());
        }

        /// <summary>
        /// This async void wrapper lets ConfirmCommand start the save without a returned task.
        /// </summary>
        protected async void SaveParameters()
        {
            await SaveParametersTask();
        }

        protected virtual async Task SaveParametersTask(bool closePopup = true)
        {

            // Saving with no checked row only shows a warning and returns, leaving IsLoading
            // untouched and the popup open.
            if (SpirometryParametersItems.Count(p => p.IsSelected) == 0)
            {
                ValneviaMessageBox.Instance.ShowWarningMessage(AppResources.Select_At_Least_One_Parameter);
                return;
            }

            IsLoading = true;

            // When nothing was changed, the settings are left as stored, but IsLoading still
            // toggles and the popup still closes.
            if (UsingDefaultSettings != null)
            {
                if ((bool)UsingDefaultSettings!)
                {
                    await SettingService.ResetSettingToDefaultAsyncTask(SelectedSettingKey);
                    await SettingService.ResetSettingToDefaultAsyncTask(OrderSettingKey);
                }
                else
                {
                    await SaveParameterSettings();
                }
                // Callers passing closePopup as false get neither the ReloadResults event nor the
                // close.
                if (closePopup)
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.ReloadResults);
            }

            IsLoading = false;
            if (closePopup)
                PopupUtility.ClosePopup();
        }

        protected virtual void ResetToDefault(object param)
        {
            SpirometryParametersItems = GetParameterViewModels(true);
            // This is set after the rebuild because building rows goes through each row's
            // IsSelected setter, which sets this flag to false.
            UsingDefaultSettings = true;
        }

        private ObservableCollection<CustomizableParameterViewModel> GetParameterViewModels(bool forceDefault)
        {
            ObservableCollection<CustomizableParameterViewModel> result = new ObservableCollection<CustomizableParameterViewModel>();
            IEnumerable<ParameterCode> selectedParameterCodes = SettingService.GetMulti<ParameterCode>(SelectedSettingKey, forceDefault);
            IEnumerable<ParameterCode> parameterOrder;

            // For the FVC order keys, when the customization service hides
            // ResultsFvcOnlyCalculated, the stored order is ignored in favour of basicParameters.
            if ((OrderSettingKey == SyviVia.Enums.SettingKey.ParametersFVC_Order ||
                OrderSettingKey == SyviVia.Enums.SettingKey.FVC_ATS_STANDARD_Print_Order ||
                OrderSettingKey == SyviVia.Enums.SettingKey.FVC_NIOSH_OSHA_STAGGERED_Print_Order ||
                OrderSettingKey == SyviVia.Enums.SettingKey.FVC_WINSPIROPRO_CLASSIC_Print_Order) &&
                Services.Customization.CustomizationService.Instance.MustBeHidden(CustomizationItem.ResultsFvcOnlyCalculated))
            {
                parameterOrder = basicParameters;
            }
            else
            {
                parameterOrder = SettingService.GetMulti<ParameterCode>(OrderSettingKey, forceDefault);
            }

            if (SessionSpiro != null && TrialType == TrialTypeCode.FVC)
            {
                // The order is copied to a list so the session-dependent codes can be added or
                // removed, and a code the session needs is appended at the end.
                List<ParameterCode> parameters = parameterOrder.ToList();

                UpdateParameterInList(parameters, ParameterCode.ESI, SessionSpiro.SessionContainEsiTrials());
                UpdateParameterInList(parameters, ParameterCode.FEF0212, SessionSpiro.SessionContainFef0212Trials());

                parameterOrder = parameters;
            }
            


            foreach (ParameterCode parameter in parameterOrder)
            {
                // CustomizerViewModel is set in the initializer because SetSelected goes through
                // IsSelected, whose setter calls back into it.
                var cutomizeParameter = new CustomizableParameterViewModel
                {
                    ParameterCode = parameter,
                    CustomizerViewModel = this
                };
                // A code that appears only in the selected setting and not in the order gets no
                // row.
                cutomizeParameter.SetSelected(selectedParameterCodes.Contains(parameter));
                result.Add(cutomizeParameter);
            }
            // This runs before the caller assigns the result, so an override still sees the
            // previous SpirometryParametersItems.
            OnParameterCreation(forceDefault);
            return result;
        }

        private static void UpdateParameterInList(List<ParameterCode> parameters, ParameterCode parameter, bool shouldInclude)
        {
            // Example: the order [FVC, FEV1] with shouldInclude true for ESI becomes [FVC, FEV1,
            // ESI]. With false, any ESI is removed, and removing an absent code does nothing.
            if (shouldInclude)
            {
                if (!parameters.Contains(parameter))
                {
                    parameters.Add(parameter);
                }
            }
            else
            {
                parameters.Remove(parameter);
            }
        }

        private void EnsureParameterCompatibility(HashSet<ParameterCode> selectedParameters, HashSet<ParameterCode> allParameters)
        {
            // Branches on what the session holds: ESI trials pass FEF0212, FEF0212 trials without
            // ESI pass ESI, and a session with neither passes both to AddParameterInLists.
            if (SessionSpiro.SessionContainEsiTrials())
            {
                SettingService.AddParameterInLists(ParameterCode.FEF0212, selectedParameters, allParameters);
            }
            else if (SessionSpiro.SessionContainFef0212Trials())
            {
                SettingService.AddParameterInLists(ParameterCode.ESI, selectedParameters, allParameters);
            }
            else
            {
                SettingService.AddParameterInLists(ParameterCode.ESI, selectedParameters, allParameters);
                SettingService.AddParameterInLists(ParameterCode.FEF0212, selectedParameters, allParameters);
            }
        }

        private void MoveParameter(object sender, ParametersArgs args)
        {
            CustomizableParameterViewModel movedParameter = args.MovedItem;
            if (movedParameter != null)
            {
                int indexOfMovedParameter = SpirometryParametersItems.IndexOf(movedParameter);

                // Top and up do nothing for the first row, and down does nothing for the last.
                // With five rows, MoveUpOne at index 2 moves the row to 1, and MoveToBottom moves
                // it to 4.
                if (args.MoveParameter == MoveTo.MoveToTop && indexOfMovedParameter > 0)
                {
                    SpirometryParametersItems.Move(indexOfMovedParameter, 0);
                }
                else if (args.MoveParameter == MoveTo.MoveUpOne && indexOfMovedParameter > 0)
                {
                    SpirometryParametersItems.Move(indexOfMovedParameter, indexOfMovedParameter - 1);
                }
                else if (args.MoveParameter == MoveTo.MoveDownOne && indexOfMovedParameter < SpirometryParametersItems.Count - 1)
                {
                    SpirometryParametersItems.Move(indexOfMovedParameter, indexOfMovedParameter + 1);
                }
                else if (args.MoveParameter == MoveTo.MoveToBottom && indexOfMovedParameter < SpirometryParametersItems.Count)
                {
                    SpirometryParametersItems.Move(indexOfMovedParameter, SpirometryParametersItems.Count - 1);
                }
                NotifyPropertyChanged(nameof(SpirometryParametersItems));
                // The list is marked as changed even when no branch moved the row.
                UsingDefaultSettings = false;
            }
        }

        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);

            switch (appEvent)
            {
                case DesertEvent.MoveParameterTo:
                    // Each event carries its own argument type, and a different payload makes
                    // these casts throw.
                    MoveParameter(null, (ParametersArgs)parameter);
                    break;
                case DesertEvent.ListItemDragAndDrop:
                    var args = (ListItemDropArgs)parameter;
                    int starIndex = args.StartIndex;
                    int endIndex = SpirometryParametersItems.IndexOf(args.ListItemViewModel);

                    if (starIndex >= 0 && endIndex >= 0)
                    {
                        // Move removes before inserting, so when dragging down, the target has
                        // shifted up by one. Example: dragging row 1 onto row 4 moves it to 3, and
                        // dragging row 4 onto row 1 moves it to 1; either way it lands just before
                        // the target row.
                        if (starIndex < endIndex)
                        {
                            endIndex--;
                        }
                        SpirometryParametersItems.Move(starIndex, endIndex);
                        UsingDefaultSettings = false;
                    }
                    break;
            }
        }     
        
    }
}
