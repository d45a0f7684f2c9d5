/*
 * Drives the main menu by choosing which user control fills the main content area when a menu item
 * is picked through ChangeSelectedItemCommand, a SELECT_MENU_ITEM event or a function key. The six
 * events handed to the base constructor arrive in OnEventChanged, which turns them into item
 * selection, menu enable state or the unread notification flag. Whether the Device and Calibration
 * entries are hidden comes from the user role on the Net version and from CustomizationService
 * otherwise. That result is recomputed on every custom file object change until OnViewUnloaded
 * detaches the handler. OnViewLoaded opens the first page and reads the unread notification state.
 */
using System;
using System.Windows;
using SyviVia.Enums;
using BradeRio;
using DrataRa.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.Models;
using DrataRa.Interfaces.Views;
using DrataRa.Services;
using DrataRa.Services.Customization;
using DrataRa.Views;
using DrataRa.Views.Calibration2;

namespace DrataRa.ViewModels
{
    public class MainMenuViewModel : DesertViewModel
    {
        private readonly IAppConfiguration _appConfiguration;

        /// <summary>
        /// Computed once by the field initializer, before the constructor body runs, and not
        /// reassigned in this class; OnViewLoaded uses it to pick SETTINGS rather than ARCHIVE as
        /// the first page.
        /// </summary>
        private bool _isValneviaSpiroNetAdmin = VersionUtility.IsNetVersion && UserService.Instance.User.IsSuperUser;

        private readonly IValneviaMessageBox _valneviaMessageBox;

        private bool _calibrationHidden;
        private bool _deviceHidden;
        private bool _newNotificationAvailable;
        private MainMenuItem _currentSelectedItem;
        /// <summary>
        /// Backing value for IsMenuEnabled, which starts true; TEST_IN_PROGRESS events overwrite
        /// it, but the getter can still report false because of the configuration.
        /// </summary>
        private bool isMenuEnabled = true;

        /// <summary>
        /// The events passed to the base constructor are the ones handled in OnEventChanged; an
        /// event added there without a case in the switch is received but ignored.
        /// </summary>
        public MainMenuViewModel(
            IAppConfiguration appConfiguration,
            IValneviaMessageBox valneviaMessageBox)
            : base(new[]
            {
                DesertEvent.PATIENT_CHANGED,
                DesertEvent.SELECT_MENU_ITEM,
                DesertEvent.TEST_IN_PROGRESS,
                DesertEvent.ON_KEY_DOWN,
                DesertEvent.NAVIGATE_TO_HISTORY,
                DesertEvent.NOTIFICATION
            })
        {
            _appConfiguration = appConfiguration;
            _valneviaMessageBox = valneviaMessageBox;

            // The handler is attached to a static event, so it stays attached until OnViewUnloaded
            // removes it.
            CustomizationService.CustomFileObjectChanged += CustomFileObjectChangedHandler;

            if (VersionUtility.IsNetVersion)
            {
                var context = MainWindow.Instance.ValneviaMainContextMenu;
                context.PlatinumUserControlGrid.Visibility = Visibility.Collapsed;
            }

            // Sets both hidden flags once at construction, so the bindings have values before any
            // custom file change is raised.
            UpdateVisibilityBasedOnCustomFileObject();
        }

        public bool CalibrationHidden
        {
            get => _calibrationHidden;
            set => ChangeProperty(ref _calibrationHidden, value);
        }

        public bool DeviceHidden
        {
            get => _deviceHidden;
            set => ChangeProperty(ref _deviceHidden, value);
        }

        /// <summary>
        /// Outside the Net version this is always true; on the Net version it is true only for a
        /// user who is not a super user, so a Net super user gets false here and has Device and
        /// Calibration hidden.
        /// </summary>
        public bool IsValneviaSpiroNetUser
        {
            get
            {
                if (!VersionUtility.IsNetVersion)
                {
                    return true;
                }

                return VersionUtility.IsNetVersion && !UserService.Instance.User.IsSuperUser;
            }
        }

        private void CustomFileObjectChangedHandler(object sender, EventArgs e)
        {
            UpdateVisibilityBasedOnCustomFileObject();
        }

        private void UpdateVisibilityBasedOnCustomFileObject()
        {
            if (VersionUtility.IsNetVersion)
            {
                // On the Net version the customization file is not consulted at all; both entries
                // are hidden exactly when IsValneviaSpiroNetUser is false.
                DeviceHidden = !IsValneviaSpiroNetUser;
                CalibrationHidden = !IsValneviaSpiroNetUser;
            }
            else
            {
                DeviceHidden =
                    CustomizationService.Instance.MustBeHidden(CustomizationItem.MenuDevice);
                CalibrationHidden =
                    CustomizationService.Instance.MustBeHidden(CustomizationItem.MenuCalibration);
            }
        }

        public override void OnViewUnloaded()
        {
            base.OnViewUnloaded();
            // Without this removal the static event would keep referencing this instance and would
            // keep recomputing visibility after the view is gone.
            CustomizationService.CustomFileObjectChanged -= CustomFileObjectChangedHandler;
        }

        public override void OnViewLoaded()
        {
            base.OnViewLoaded();

            // Every load reselects the first page; the ARCHIVE exception in ChangeSelectedItem
            // lets the archive reload even if it is already the current item.
            if (_isValneviaSpiroNetAdmin)
            {
                ChangeSelectedItem(MainMenuItem.SETTINGS);
            }
            else
            {
                ChangeSelectedItem(MainMenuItem.ARCHIVE);
            }

            // Any exception while resolving or querying the notification unit of work is
            // swallowed, and NewNotificationAvailable keeps its previous value.
            try
            {
                // The using declaration disposes the unit of work when the try block ends.
                using var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<INotificationCenterUnitOfWork>();
                NewNotificationAvailable = unitOfWork.HasNotificationToRead();
            }
            catch { }
        }

        /// <summary>
        /// The test keys F5 to F8 check this value, so a test can start only when a patient is
        /// selected and the menu is enabled.
        /// </summary>
        public bool IsTestButtonEnabled
        {
            get
            {
                if (SelectedPatientUtility.CurrentSelectedPatient == null)
                {
                    return false;
                }

                return IsMenuEnabled;
            }
        }

        public bool IsMenuEnabled
        {
            get
            {
                // The configuration overrides the stored flag: when navigation is not allowed, the
                // menu reads as disabled whatever TEST_IN_PROGRESS last set.
                if (!_appConfiguration.CanNavigateMainMenu)
                {
                    return false;
                }
                return isMenuEnabled;
            }
            set
            {
                ChangeProperty(ref isMenuEnabled, value);
                // IsTestButtonEnabled is derived from IsMenuEnabled and has no setter, so its
                // change has to be raised here by hand.
                NotifyPropertyChanged(nameof(IsTestButtonEnabled));
            }
        }

        public bool NewNotificationAvailable
        {
            get => _newNotificationAvailable;
            set => ChangeProperty(ref _newNotificationAvailable, value);
        }

        public MainMenuItem CurrentSelectedItem
        {
            get => _currentSelectedItem;
            set => ChangeProperty(ref _currentSelectedItem, value);
        }

        public RelayCommand ChangeSelectedItemCommand
        {
            // A new RelayCommand is built on every read of this property.
            get { return new RelayCommand(ChangeSelectedItem); }
        }

        private void ChangeSelectedItem(object obj)
        {
            // Unboxing needs an exact MainMenuItem, so a null argument or a boxed value of another
            // type throws here.
            var selectedItem = (MainMenuItem)obj;
            // Picking the current item again does nothing, except ARCHIVE, which passes through
            // and sets the archive content again and raises the events again.
            if (CurrentSelectedItem == selectedItem && CurrentSelectedItem != MainMenuItem.ARCHIVE)
            {
                return;
            }
            if (selectedItem == MainMenuItem.MORE_OPTIONS)
            {
                return;
            }
            // NOTIFICATION and HELP only open popups; CurrentSelectedItem is left as it was, so
            // the page that was showing stays selected.
            if (selectedItem == MainMenuItem.NOTIFICATION)
            {
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.OPEN_NOTIFICATIONS_POPUP, true);
                NewNotificationAvailable = false;
                return;
            }
            
            if (selectedItem == MainMenuItem.HELP)
            {
                PopupUtility.ShowNewPopup(new AssistanceChooseOption(), PopupType.GENERAL_POPUP);
                return;
            }
                
            // The item is stored before the control is chosen, so a value that hits the default
            // arm of the switch still changes CurrentSelectedItem and raises CLOSE_POPUP while the
            // content stays as it was.
            CurrentSelectedItem = (MainMenuItem)obj;
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.CLOSE_POPUP, true);
            // ARCHIVE reuses its shared Instance, and the three spirometry tests build a fresh
            // control on every selection with only the trial type code differing; every other
            // listed item is resolved from the dependency injector.
            DesertUserControl userControl = CurrentSelectedItem switch
            {
                MainMenuItem.ARCHIVE => ArchiveUserControl.Instance,
                MainMenuItem.WORKLIST => DrataRaDependencyInjector.Instance.Resolve<WorkListMainUserControl>(),
                MainMenuItem.FVC_TEST => new SpirometryUserControl(TrialTypeCode.FVC, 0, false, false, false),
                MainMenuItem.SVC_TEST => new SpirometryUserControl(TrialTypeCode.VC, 0, false, false, false),
                MainMenuItem.MVV_TEST => new SpirometryUserControl(TrialTypeCode.MVV, 0, false, false, false),
                MainMenuItem.OXI_TEST => DrataRaDependencyInjector.Instance.Resolve<OximetryUserControl>(),
                MainMenuItem.DEVICE => DrataRaDependencyInjector.Instance.Resolve<DeviceUserControl>(),
                MainMenuItem.SETTINGS => DrataRaDependencyInjector.Instance.Resolve<SettingsUserControl>(),
                MainMenuItem.FVC_HISTORY => DrataRaDependencyInjector.Instance.Resolve<FVCHistoryUserControl>(),
                MainMenuItem.CALIBRATION => DrataRaDependencyInjector.Instance.Resolve<Calibration2MainUserControl>(),
                _ => null,
            };

            if (userControl != null)
            {
                MainUserControl.Instance.ChangeMainContent(userControl);
                // Raised only after the new content is in place, and with the item as parameter.
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.NEW_MENU_ITEM_SELECTED, CurrentSelectedItem);
                // These seven items raise a second CLOSE_POPUP with false after the content swap;
                // FVC_TEST, SVC_TEST and MVV_TEST do not.
                if (CurrentSelectedItem == MainMenuItem.ARCHIVE
                    || CurrentSelectedItem == MainMenuItem.WORKLIST
                    || CurrentSelectedItem == MainMenuItem.OXI_TEST
                    || CurrentSelectedItem == MainMenuItem.CALIBRATION
                    || CurrentSelectedItem == MainMenuItem.DEVICE
                    || CurrentSelectedItem == MainMenuItem.SETTINGS
                    || CurrentSelectedItem == MainMenuItem.FVC_HISTORY)
                {
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.CLOSE_POPUP, false);
                }
            }
        }

        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);
            switch (appEvent)
            {
                case DesertEvent.PATIENT_CHANGED:
                    NotifyPropertyChanged(nameof(IsTestButtonEnabled));
                    break;
                case DesertEvent.SELECT_MENU_ITEM:
                    ChangeSelectedItem(parameter);
                    break;
                case DesertEvent.TEST_IN_PROGRESS:
                    // The parameter must be a boxed bool and is stored as is; setting
                    // IsMenuEnabled also refreshes IsTestButtonEnabled.
                    IsMenuEnabled = (bool)parameter;
                    break;
                case DesertEvent.ON_KEY_DOWN:
                    // The parameter must be a WPF KeyEventArgs; the sender is passed as null
                    // because OnKeyPressed never reads it.
                    OnKeyPressed(null, (System.Windows.Input.KeyEventArgs)parameter);
                    break;
                case DesertEvent.NAVIGATE_TO_HISTORY:
                    // Same rule as the F9 key: history opens only when a patient is selected, and
                    // the event is ignored otherwise.
                    if (SelectedPatientUtility.CurrentSelectedPatient != null)
                    {
                        ChangeSelectedItem(MainMenuItem.FVC_HISTORY);
                    }

                    break;
                case DesertEvent.NOTIFICATION:
                    // The flag stays set until the NOTIFICATION item is chosen or OnViewLoaded
                    // reads the store again.
                    NewNotificationAvailable = true;
                    break;
            }
        }

        private void OnKeyPressed(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Keys are ignored while any popup is open or while the main window is not the active
            // window.
            if (PopupUtility.IsPopupOpened())
            {
                return;
            }
            if (!MainWindow.Instance.IsActive)
            {
                return;
            }
            switch (e.Key)
            {
                case System.Windows.Input.Key.Escape:
                {
                    // Escape does only one thing per press, in this order: close the context menu,
                    // else close the message box, else go back to ARCHIVE if the menu is enabled.
                    if (MainWindow.Instance.ValneviaMainContextMenu.IsShown)
                    {
                        MainWindow.Instance.ValneviaMainContextMenu.CloseMenu();

                    }
                    else if (_valneviaMessageBox.IsShown())
                    {
                        _valneviaMessageBox.Close();
                    }
                    else if (IsMenuEnabled)
                    {
                        ChangeSelectedItem(MainMenuItem.ARCHIVE);
                    }
                    break;
                }
                case System.Windows.Input.Key.F5:
                    // F5 to F8 share the IsTestButtonEnabled gate, so with no selected patient or
                    // with a test in progress they do nothing.
                    if (IsTestButtonEnabled)
                    {
                        ChangeSelectedItem(MainMenuItem.FVC_TEST);
                    }
                    break;
                case System.Windows.Input.Key.F6:
                    if (IsTestButtonEnabled)
                    {
                        ChangeSelectedItem(MainMenuItem.SVC_TEST);
                    }
                    break;
                case System.Windows.Input.Key.F7:
                    if (IsTestButtonEnabled)
                    {
                        ChangeSelectedItem(MainMenuItem.MVV_TEST);
                    }
                    break;
                case System.Windows.Input.Key.F8:
                    if (IsTestButtonEnabled)
                    {
                        ChangeSelectedItem(MainMenuItem.OXI_TEST);
                    }
                    break;
                case System.Windows.Input.Key.F9:
                    // F9 needs a selected patient but does not check IsMenuEnabled.
                    if (SelectedPatientUtility.CurrentSelectedPatient != null)
                    {
                        ChangeSelectedItem(MainMenuItem.FVC_HISTORY);
                    }
                    break;
                case System.Windows.Input.Key.F11:
                    // F11 has no gate of its own; only the checks inside ChangeSelectedItem apply.
                    ChangeSelectedItem(MainMenuItem.SETTINGS);
                    break;
                case System.Windows.Input.Key.F12:
                {
                    var context = MainWindow.Instance.ValneviaMainContextMenu;
                    // The account border shows only when the password protected mode setting is
                    // true, with false given as the fallback, and it is set each time before the
                    // menu opens.
                    context.ChangeAccountBorder.Visibility = SettingService.GetBoolean(SettingKey.Is_Password_Protected_Mode_Active, false) ? Visibility.Visible : Visibility.Collapsed;
                    context.ShowMenu();
                    break;
                }
            }
        }
    }
}
