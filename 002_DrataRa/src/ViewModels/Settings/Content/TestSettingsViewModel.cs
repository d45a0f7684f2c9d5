/*
 * Backs the test settings page, which covers a test-turbine choice, a maneuver-error toggle, an
 * incentive display mode with a years threshold, and a custom incentive background image. The
 * constructor loads the turbine setting on a background task and reads the stored incentive mode
 * without saving it back. It also subscribes to customization-file changes, which OnViewUnloaded
 * unsubscribes, and queues an error box if the connected device is not ready. The three incentive
 * flags are kept mutually consistent by SetIncentiveMode, which every incentive setter routes
 * through. Most setters persist their value through SettingService before or alongside raising
 * change notifications.
 */
using Microsoft.Win32;
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using BradeRio;
using MidaVik;
using ValneviaUtilities;
using ResourcesUtility = ValneviaUtilities.ResourcesUtility;
using ValneviaWpfUtilities;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using DrataRa.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.Customization;
using DrataRa.Views;
using DrataRa.ViewModels.Login;

namespace DrataRa.ViewModels.Settings.Content
{
    internal class TestSettingsViewModel : DesertViewModel
    {
        private IncentiveMode? _incentiveMode;
        private bool _turbineSectionHidden;
        private bool _incentiveSectionHidden;
        private bool _maneuverErrors;
        private bool? _testTurbine;
        private bool _isIncentiveShowUnderYear;
        private bool _isIncentiveAlwaysShow;
        private bool _isIncentiveActive;
        private bool _isLoading;
        /// <summary>
        /// Uses the saved custom path, or the built-in resource image's URI when the setting is
        /// null; the IncentiveImagePath getter still falls back to the default if this path is not
        /// an existing file.
        /// </summary>
        private string _customIncentiveImagePath = SettingService.GetString(SettingKey.Custom_Incentive_Background_Path) ?? ResourcesUtility.GetByName<BitmapImage>("IncentiveImage", null).UriSource.ToString();
        private string _defaultIncentiveImagePath = ResourcesUtility.GetByName<BitmapImage>("IncentiveImage", null).UriSource.ToString();
        /// <summary>
        /// The years threshold is read once at construction; later changes go through the Years
        /// setter, which saves them.
        /// </summary>
        private int _years = UserService.Instance.GetSingleIntegerSetting(SettingKey.Show_Incentive_Years);

        public TestSettingsViewModel() : base(DesertEvent.ConfigToolVisibilitymChanged, DesertEvent.ConfigToolPrinterChanged)
        {
            // Runs off the UI thread; _testTurbine stays null until GetTurbineSetting finishes and
            // raises TestTurbine's change notification.
            Task.Run(GetTurbineSetting);

            var incentiveMode = SettingService.GetSingle<IncentiveMode>(SettingKey.Show_Incentive);
            // Passing false avoids writing back the value just read; _incentiveMode starts null,
            // so this first call never hits the early return.
            SetIncentiveMode(incentiveMode, false);

            CustomizationService.CustomFileObjectChanged += CustomFileObjectChangedHandler;
            UpdateVisibilityBasedOnCustomFileObject();

            // Only a present device that reports not ready triggers the message; with no device
            // the comparison is null and nothing is shown.
            if (ConnectedDevice?.IsDeviceReady() == false)
            {
                var action = new Action(() => ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.BleDeviceNotReady));
                // BeginInvoke queues the message box, so the constructor returns before it
                // appears.
                Application.Current.Dispatcher.BeginInvoke(action);
            }
        }

        public ValneviaDevice ConnectedDevice => MainUserControlViewModel.Instance.ConnectedDevice;

        public bool TurbineSectionHidden
        {
            get => _turbineSectionHidden;
            set => ChangeProperty(ref _turbineSectionHidden, value);
        }

        public bool IncentiveSectionHidden
        {
            get => _incentiveSectionHidden;
            set => ChangeProperty(ref _incentiveSectionHidden, value);
        }

        public string IncentiveImagePath
        {
            get
            {
                // Covers both a deleted copied image and the cleared setting left by
                // BackDefaultBackgroundImage: any path that is not an existing file yields the
                // default image.
                if (_customIncentiveImagePath != null && File.Exists(_customIncentiveImagePath))
                {
                    return _customIncentiveImagePath;
                }
                else
                {
                    return _defaultIncentiveImagePath;
                }
            }
            set
            {
                _customIncentiveImagePath = value;
                NotifyPropertyChanged(nameof(IncentiveImagePath));
            }
        }

        public bool Maneuver_Errors
        {
            // Each read refreshes the field from the stored user setting, so the field is only a
            // cache for ChangeProperty's comparison.
            get => _maneuverErrors = UserService.Instance.GetBooleanSetting(SettingKey.Show_Maneuver_Errors);
            set
            {
                SettingService.UpdateSetting(SettingKey.Show_Maneuver_Errors, true, value);
                ChangeProperty(ref _maneuverErrors, value);
            }
        }

        public bool? TestTurbine
        {
            get
            {
                // For an RFID device with a turbine inserted, the answer comes from the tag: true
                // only for a reusable turbine. With no turbine inserted, control falls through to
                // the database lookup below.
                if (ConnectedDevice?.Info.TypeId.IsRfidDevice() == true)
                {
                    var RFIDInfo = ConnectedDevice.GetRfidData();
                    if (RFIDInfo.IsRfidTurbineInserted)
                    {
                        return RFIDInfo.TurbineType == TurbineType.Reusable;
                    }
                }
                else
                {
                    return _testTurbine;
                }

                // The stored TestTurbine boolean is kept inverted: a saved false reads back as
                // true. If nothing is saved for the selected user, the result is null.
                var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<ICheckSettingsUnitOfWork>();
                try
                {
                    bool? configuration = null;
                    this.IsLoading = true;
                    if (unitOfWork.IsSettingIsSavedInDb(SettingKey.TestTurbine, UserHelper.SelectedUserID))
                    {
                        configuration = !SettingService.GetBoolean(SettingKey.TestTurbine);
                    }

                    this.IsLoading = false;
                    return configuration;
                }
                finally
                {
                    // Disposed in finally so the unit of work is released even if the lookup
                    // throws; the IsLoading reset above is skipped in that case.
                    unitOfWork?.Dispose();
                }
            }
            set
            {
                ChangeProperty(ref _testTurbine, value);
                // Stores the negation, matching the inversion in the getter and GetTurbineSetting;
                // for example, choosing true saves false.
                SettingService.UpdateSetting(SettingKey.TestTurbine, true, !value);
            }
        }

        public bool IsIncentiveShowUnderYear
        {
            get => _isIncentiveShowUnderYear;
            set
            {
                if (_isIncentiveShowUnderYear == value) return;
                _isIncentiveShowUnderYear = value;
                // Whatever value is set, the requested mode is Choose_Years; if that mode is
                // already active, SetIncentiveMode returns early and raises no notifications.
                SetIncentiveMode(IncentiveMode.Choose_Years, true);
            }
        }

        public bool IsIncentiveAlwaysShow
        {
            get => _isIncentiveAlwaysShow;
            set
            {
                if (_isIncentiveAlwaysShow == value) return;
                _isIncentiveAlwaysShow = value;
                SetIncentiveMode(IncentiveMode.Show_Always, true);
            }
        }

        public int Years
        {
            get => _years;
            set
            {
                if (_years == value) return;
                // Accepts 0 through 90 inclusive; at 90, AddYear tries 91, which is ignored, and
                // at 0, SubtractYear tries -1, which is ignored as well.
                if (value is < 0 or > 90) return;
                _years = value;
                // Changing the threshold also switches the mode to Choose_Years before the new
                // year count is saved.
                SetIncentiveMode(IncentiveMode.Choose_Years, true);
                SettingService.UpdateSetting(SettingKey.Show_Incentive_Years, true, Years);
                NotifyPropertyChanged(nameof(Years));
            }
        }

        public bool IsIncentiveActive
        {
            get => _isIncentiveActive;
            // True maps to Show_Always and false to Never; the backing field and notifications are
            // handled inside SetIncentiveMode.
            set => SetIncentiveMode(value ? IncentiveMode.Show_Always : IncentiveMode.Never, true);
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => ChangeProperty(ref _isLoading, value);
        }

        public bool IsRFIDTurbine
        {
            get
            {
                if (IsRFIDDevice)
                {
                    // False when there is no device, when GetRfidData returns null, or when no
                    // RFID turbine is inserted.
                    return ConnectedDevice?.GetRfidData()?.IsRfidTurbineInserted ?? false;
                }

                return false;
            }
        }

        public bool IsRFIDDevice => ConnectedDevice?.Info.TypeId.IsRfidDevice() ?? false;

        /// <summary>
        /// Every command property builds a new command instance on each read.
        /// </summary>
        public RelayCommand ChangeIncentiveTypeCommand => new RelayCommand(obj =>
        {
        });

        public RelayCommand LoadImageCommand => new(LoadImage);

        public RelayCommand BackDefaultBackgroundImageCommand => new(BackDefaultBackgroundImage);

        public SimpleCommand AddYearCommand => new(AddYear);

        public SimpleCommand SubtractYearCommand => new(SubtractYear);

        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            // These events can change the connected device, so bindings re-query the
            // device-dependent properties.
            if (appEvent is DesertEvent.ConfigToolVisibilitymChanged or DesertEvent.ConfigToolPrinterChanged)
            {
                NotifyPropertyChanged(nameof(IsRFIDDevice));
                NotifyPropertyChanged(nameof(IsRFIDTurbine));
                NotifyPropertyChanged(nameof(TestTurbine));
            }
        }

        private void AddYear()
        {
            Years++;
        }

        private void SubtractYear()
        {
            Years--;
        }

        private void CustomFileObjectChangedHandler(object sender, EventArgs e)
        {
            UpdateVisibilityBasedOnCustomFileObject();
        }

        private void UpdateVisibilityBasedOnCustomFileObject()
        {
            // Called at construction and on each customization-file change, so both sections track
            // the current customization file.
            TurbineSectionHidden = CustomizationService.Instance.MustBeHidden(CustomizationItem.SettingsTestTurbine);
            IncentiveSectionHidden = CustomizationService.Instance.MustBeHidden(CustomizationItem.SettingsTestIncentive);
        }

        public override void OnViewUnloaded()
        {
            base.OnViewUnloaded();

            // The event is accessed through the type rather than an instance; unsubscribing stops
            // callbacks into this view model after its view is gone.
            CustomizationService.CustomFileObjectChanged -= CustomFileObjectChangedHandler;
        }

        private void GetTurbineSetting()
        {
            using var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<ICheckSettingsUnitOfWork>();
            bool? configuration = null;

            this.IsLoading = true;

            if (unitOfWork.IsSettingIsSavedInDb(SettingKey.TestTurbine, UserHelper.SelectedUserID))
            {
                // Same inverted read as the TestTurbine getter; the result is cached in
                // _testTurbine for non-RFID devices.
                configuration = !SettingService.GetBoolean(SettingKey.TestTurbine);
            }
            this.IsLoading = false;
            _testTurbine = configuration;
            NotifyPropertyChanged(nameof(TestTurbine));
        }

        private void LoadImage(object parameter)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Images (*.png;*.jpg;*.jpeg)|*.png;*.jpg;*.jpeg|All files (*.*)|*.*";

            var result = openFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool, and only an explicit true (the user confirmed a
            // file) proceeds.
            if (result != null && result.Value)
            {
                string selectedFilePath = openFileDialog.FileName;

                CopyImage(selectedFilePath);
            }
        }

        private void CopyImage(string selectedFilePath)
        {
            if (!Directory.Exists(ValneviaFilePaths.ValneviaSpiroBackgroundImageIncentive))
            {
                Directory.CreateDirectory(ValneviaFilePaths.ValneviaSpiroBackgroundImageIncentive);
            }

            string destinationFolder = ValneviaFilePaths.ValneviaSpiroBackgroundImageIncentive;
            // A random name keeps repeated imports of the same source file apart in the shared
            // folder.
            var randomName = Path.GetRandomFileName() + "." + Path.GetExtension(selectedFilePath);
            string destinationFilePath = Path.Combine(destinationFolder, randomName);

            // If a file with that name already exists, the copy is skipped, but the setting still
            // points to that name.
            if (!File.Exists(destinationFilePath))
            {
                File.Copy(selectedFilePath, destinationFilePath);
            }

            // Persisted first so the chosen image survives a restart, then the property setter
            // notifies the UI.
            SettingService.UpdateSetting(SettingKey.Custom_Incentive_Background_Path, true, destinationFilePath);
            IncentiveImagePath = destinationFilePath;
        }

        private void BackDefaultBackgroundImage(object parameter)
        {
            // Clears the saved path; after a restart the getter's existence check sends display
            // back to the default image.
            SettingService.UpdateSetting(SettingKey.Custom_Incentive_Background_Path, true, "");
            IncentiveImagePath = _defaultIncentiveImagePath;
        }

        private void SetIncentiveMode(IncentiveMode incentiveMode, bool saveSettings = true)
        {
            // Repeating the current mode does nothing, neither saving nor notifying.
            if (_incentiveMode == incentiveMode) return;

            _incentiveMode = incentiveMode;
            if (saveSettings) SettingService.UpdateSetting(SettingKey.Show_Incentive, true, incentiveMode);

            // Exactly one combination applies per mode. Never clears all three flags, Show_Always
            // sets active and always, and Choose_Years sets active and under-year.
            if (incentiveMode == IncentiveMode.Never)
            {
                _isIncentiveActive = false;
                _isIncentiveAlwaysShow = false;
                _isIncentiveShowUnderYear = false;
            }

            if (incentiveMode == IncentiveMode.Show_Always)
            {
                _isIncentiveActive = true;
                _isIncentiveAlwaysShow = true;
                _isIncentiveShowUnderYear = false;
            }

            if (incentiveMode == IncentiveMode.Choose_Years)
            {
                _isIncentiveActive = true;
                _isIncentiveAlwaysShow = false;
                _isIncentiveShowUnderYear = true;
            }

            // The backing fields are assigned directly above, so all three properties are notified
            // here after every actual mode change.
            NotifyPropertyChanged(nameof(IsIncentiveActive));
            NotifyPropertyChanged(nameof(IsIncentiveAlwaysShow));
            NotifyPropertyChanged(nameof(IsIncentiveShowUnderYear));
        }
    }
}
