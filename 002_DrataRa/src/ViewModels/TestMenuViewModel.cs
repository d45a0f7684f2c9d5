/*
 * Drives a test menu offering FVC, SVC, MVV, oximetry and a worklist. Each test entry's visibility
 * comes from the customization service and from the patient selection. Print availability follows
 * the PrintEnabled and PatientListChanged app events. VisualizeTest opens the chosen entry: a
 * worklist popup or advert, or a new test view in the main content area. The customization handler
 * is removed in OnViewUnloaded, but the app-event subscriptions stay until UnsubscribeFromEvents
 * is called.
 */
using BradeRio;
using System;
using System.Threading.Tasks;
using DrataRa.Enums;
using DrataRa.Interfaces.Models;
using DrataRa.Services;
using DrataRa.Services.Customization;
using DrataRa.Views;

namespace DrataRa.ViewModels
{
    public class TestMenuViewModel : DesertViewModel
    {
        private readonly IAppConfiguration _appConfiguration;
        /// <summary>
        /// When true, VisualizeTest records CurrentSelectedItem and ignores a second click on the
        /// same item. The trial-type constructor passes true.
        /// </summary>
        private readonly Boolean _manageCurrentSelection;
        /// <summary>
        /// The worklist entry stays hidden until a PatientListChanged event reports a patient or a
        /// multi-selection.
        /// </summary>
        private Boolean _addWorkListHidden = true;
        private Boolean _fvcHidden;
        private Boolean _svcHidden;
        private Boolean _mvvHidden;
        private Boolean _oxiHidden;
        private Boolean _isPrintEnabled;
        private MainMenuItem _currentSelectedItem;

        public TestMenuViewModel(Boolean manageCurrentSelection = false)
        {
            _appConfiguration = DrataRaDependencyInjector.Instance.Resolve<IAppConfiguration>();

            _manageCurrentSelection = manageCurrentSelection;
            
            // These subscriptions hold this instance and are released only by
            // UnsubscribeFromEvents.
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.PrintEnabled, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.PatientListChanged, this);

            CustomizationService.CustomFileObjectChanged += CustomFileObjectChangedHandler;
            // Applies the current customization once, because the handler fires only on later
            // changes.
            UpdateVisibilityBasedOnCustomFileObject();
        }

        public Boolean FvcHidden
        {
            get { return _fvcHidden; }
            set { ChangeProperty(ref _fvcHidden, value); }
        }
        public Boolean SvcHidden
        {
            get { return _svcHidden; }
            set { ChangeProperty(ref _svcHidden, value); }
        }
        public Boolean MvvHidden
        {
            get { return _mvvHidden; }
            set { ChangeProperty(ref _mvvHidden, value); }
        }
        public Boolean OxiHidden
        {
            get { return _oxiHidden; }
            set { ChangeProperty(ref _oxiHidden, value); }
        }
        public Boolean AddWorkListHidden
        {
            get { return _addWorkListHidden; }
            set { ChangeProperty(ref _addWorkListHidden, value); }
        }
        public Boolean IsPrintEnabled
        {
            get { return _isPrintEnabled; }
            private set { ChangeProperty(ref _isPrintEnabled, value); }
        }
        public MainMenuItem CurrentSelectedItem
        {
            get { return _currentSelectedItem; }
            set { ChangeProperty(ref _currentSelectedItem, value); }
        }

        public override void OnViewUnloaded()
        {
            base.OnViewUnloaded();

            // Unregister from event when user control is unloaded, we only
            // want this event to execute when user control is displayed.
            CustomizationService.CustomFileObjectChanged -= CustomFileObjectChangedHandler;
        }

        public TestMenuViewModel(TrialTypeCode trialTypeCode) : this(manageCurrentSelection: true)
        {
            // Preselects the menu item matching the trial type. A code outside these four throws
            // ArgumentOutOfRangeException.
            CurrentSelectedItem = trialTypeCode switch
            {
                TrialTypeCode.FVC => MainMenuItem.FVC_TEST,
                TrialTypeCode.VC => MainMenuItem.SVC_TEST,
                TrialTypeCode.MVV => MainMenuItem.MVV_TEST,
                TrialTypeCode.Oximetry => MainMenuItem.OXI_TEST,
                _ => throw new ArgumentOutOfRangeException(nameof(trialTypeCode)),
            };
        }

        internal void UnsubscribeFromEvents()
        {
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.PrintEnabled, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.PatientListChanged, this);
        }

        /// <summary>
        /// Print current result
        /// </summary>
        /// <remarks>
        /// Delay is necessary to give time to adorner layer to erase itself, otherwise adorner appears in the print doc.
        /// </remarks>
        public SimpleCommand PrintCommand
        {
            get => new(
                async delegate
                {
                    // Print is disabled for the 50 ms delay and re-enabled after the preview event
                    // is raised.
                    IsPrintEnabled = false;

                    await Task.Delay(50);

                    // The screen shown opens its print preview
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.OPEN_PRINT_PREVIEW, false);

                    // Show actual printer interface
                    IsPrintEnabled = true;
                });
        }

        public RelayCommand VisualizeTestCommand => new(VisualizeTest);

        public override void OnEventChanged(DesertEvent appEvent, Object parameter)
        {
            base.OnEventChanged(appEvent, parameter);

            switch (appEvent)
            {
                case DesertEvent.PrintEnabled:
                    // The parameter is unboxed, so anything other than a boxed Boolean throws
                    // InvalidCastException.
                    IsPrintEnabled = (Boolean)parameter;
                    break;

                case DesertEvent.PatientListChanged:
                    // The worklist entry is hidden only when there is no current patient and no
                    // multi-selection.
                    AddWorkListHidden = SelectedPatientUtility.CurrentSelectedPatient == null && !SelectedPatientUtility.IsMultiSelection;
                    if (SelectedPatientUtility.IsMultiSelection)
                    {
                        // A multi-selection hides all four tests and, below, disables printing.
                        // Otherwise the customization rules decide visibility.
                        FvcHidden = SvcHidden = MvvHidden = OxiHidden = true;
                    }
                    else
                    {
                        UpdateVisibilityBasedOnCustomFileObject();
                    }
                    IsPrintEnabled = !SelectedPatientUtility.IsMultiSelection;
                    break;
            }
        }

        private void VisualizeTest(Object obj)
        {
            // The command parameter is expected to be a boxed MainMenuItem.
            MainMenuItem mainMenuItem = (MainMenuItem)obj;

            // The worklist returns before the selection logic, so CurrentSelectedItem is left
            // unchanged. Non-platinum versions get the purchase advert instead of the popup.
            if (mainMenuItem == MainMenuItem.WORKLIST)
            {
                if (!VersionUtility.IsPlatinumVersion)
                {
                    AdvertisementService.ShowPopupToBuyPlatinum();
                }
                else
                {
                    PopupUtility.ShowNewPopup(new WorkListManagementPopup(), PopupType.GENERAL_POPUP);
                }

                return;
            }

            if (_manageCurrentSelection)
            {
                if (CurrentSelectedItem == mainMenuItem)
                {
                    return;
                }

                CurrentSelectedItem = mainMenuItem;
            }

            // To hide other windows during test execution
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.MainEnabled, true);

            // The three spirometry entries share one control that differs only by trial type. Any
            // other item yields null and leaves the main content unchanged.
            DesertUserControl view = mainMenuItem switch
            {
                MainMenuItem.FVC_TEST => new SpirometryUserControl(BradeRio.TrialTypeCode.FVC, 0, false, false, false),
                MainMenuItem.SVC_TEST => new SpirometryUserControl(BradeRio.TrialTypeCode.VC, 0, false, false, false),
                MainMenuItem.MVV_TEST => new SpirometryUserControl(BradeRio.TrialTypeCode.MVV, 0, false, false, false),
                MainMenuItem.OXI_TEST => new OximetryUserControl(new OxiResultsUserControl(0, true)),
                _ => null
            };
            
            if (view != null)
            {
                MainUserControl.Instance.ChangeMainContent(view);

                // Oximetry raises MainEnabled with false right after opening its view, following
                // the true sent above.
                if (mainMenuItem == MainMenuItem.OXI_TEST)
                {
                    // Since we won't follow usual test flow, setting it here
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.MainEnabled, false);
                }
            }
        }

        private void CustomFileObjectChangedHandler(Object sender, EventArgs e)
        {
            UpdateVisibilityBasedOnCustomFileObject();
        }

        private void UpdateVisibilityBasedOnCustomFileObject()
        {
            // Each flag is recomputed from the customization service. This is used at
            // construction, on customization changes, and on single-patient selection.
            FvcHidden = CustomizationService.Instance.MustBeHidden(CustomizationItem.RightMenuFvc);
            SvcHidden = CustomizationService.Instance.MustBeHidden(CustomizationItem.RightMenuSvc);
            MvvHidden = CustomizationService.Instance.MustBeHidden(CustomizationItem.RightMenuMvv);
            OxiHidden = CustomizationService.Instance.MustBeHidden(CustomizationItem.RightMenuOxi);
        }
    }
}
