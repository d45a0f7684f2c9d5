/*
 * Backs the general settings page: automatic-update switches, proxy details, language, unit of
 * measure and the patient double-click action. Several values are read from SettingService or
 * CultureConfiguration when the view model is built, and their setters write them back. Proxy
 * edits are only held in fields; they go to ProxyService when UpdateProxyCommand runs. Edits
 * switch that command's button on, and a successful save switches it off. Section visibility is
 * recalculated at construction and whenever CustomizationService raises CustomFileObjectChanged, a
 * static subscription that OnViewUnloaded removes. Language and unit changes also update
 * CultureConfiguration, and a unit change is broadcast as DesertEvent.MeasurementUnitChanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SyviVia.Enums;
using SeltaVel;
using ValneviaUtilities;
using Newtonsoft.Json;
using DrataRa.Enums;
using DrataRa.Helpers;
using DrataRa.Helpers.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Helpers.Utilities;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.Customization;
using DrataRa.Services.Proxy;
using DrataRa.Services.Proxy.Dtos;
using DrataRa.Views;

namespace DrataRa.ViewModels.Settings.Content
{
    class GeneralSettingsViewModel : DesertViewModel
    {
        
        #region Auto Updates Settings

        /// <summary>
        /// Each flag is read once, when the view model is created, and after that only the setters
        /// below change it.
        /// </summary>
        private bool _searchForUpdates = SettingService.GetBoolean(SettingKey.Search_for_Update_at_Startup);
        private bool _downloadUpdates = SettingService.GetBoolean(SettingKey.Automatic_Download_Available_Updates);
        private bool _installUpdatesAfterClosing = SettingService.GetBoolean(SettingKey.Automatic_Install_Updates_after_App_Closing);
        private bool _downloadOnlyCriticalUpdates = SettingService.GetBoolean(SettingKey.Automatic_Download_Only_Critical_Updates);

        #region Properties

        public bool SearchForUpdates
        {
            get
            {
                return _searchForUpdates;
            }
            set
            {
                // The field is updated and notified first, then the setting is saved with true as
                // the flag argument, the same as the other three update keys.
                ChangeProperty(ref _searchForUpdates, value);
                SettingService.UpdateSetting(SettingKey.Search_for_Update_at_Startup, true, value);
                // Cascades to the dependent switches, e.g. unchecking search at startup also sets
                // DownloadUpdates to false, and through its setter InstallUpdatesAfterClosing, so
                // false is saved for all three keys.
                DownloadUpdates = value;
                InstallUpdatesAfterClosing = value;
            }
        }

        public bool DownloadUpdates
        {
            get
            {
                return _downloadUpdates;
            }
            set
            {
                ChangeProperty(ref _downloadUpdates, value);
                SettingService.UpdateSetting(SettingKey.Automatic_Download_Available_Updates, true, value);
                // The cascade only runs downward: installing after closing follows download, while
                // DownloadOnlyCriticalUpdates is never changed by the other switches.
                InstallUpdatesAfterClosing = value;
            }
        }

        public bool InstallUpdatesAfterClosing
        {
            get
            {
                return _installUpdatesAfterClosing;
            }
            set
            {
                ChangeProperty(ref _installUpdatesAfterClosing, value);
                SettingService.UpdateSetting(SettingKey.Automatic_Install_Updates_after_App_Closing, true, value);
            }
        }

        public bool DownloadOnlyCriticalUpdates
        {
            get
            {
                return _downloadOnlyCriticalUpdates;
            }
            set
            {
                ChangeProperty(ref _downloadOnlyCriticalUpdates, value);
                SettingService.UpdateSetting(SettingKey.Automatic_Download_Only_Critical_Updates, true, value);
            }
        }

        #endregion

        #endregion

        public GeneralSettingsViewModel()
        {
            CustomizationService.CustomFileObjectChanged += CustomFileObjectChangedHandler;
            UpdateVisibilityBasedOnCustomFileObject();

            // _proxyConfiguration is already filled here, because field initializers run before
            // the constructor body.
            if (ProxyConfiguration != null)
            {
                // UseProxy must be set before UseProxyUser, whose setter returns early while
                // UseProxy is false; a stored non-empty host and non-empty user name give both
                // flags true.
                UseProxy = !string.IsNullOrEmpty(ProxyConfiguration.Host);
                UseProxyUser = !string.IsNullOrEmpty(ProxyConfiguration.UserName);

                ProxyIpAddress = ProxyConfiguration.Host ?? "";
                ProxyUserName = ProxyConfiguration.UserName ?? "";
                ProxyUserPassword = ProxyConfiguration.Password ?? "";
                ProxyPort = ProxyConfiguration.Port != null ? ProxyConfiguration.Port.ToString() : "";

                // Loading the stored values above runs the same setters a user edit would, and
                // they switch the apply button on, so it is reset here and starts disabled until
                // something actually changes.
                IsProxyButtonEnabled = false;
            }
        }

        #region Commands

        /// <summary>
        /// Each read builds a new command that wraps the method.
        /// </summary>
        public SimpleCommand UpdateProxyCommand => new SimpleCommand(UpdateProxyConfiguration);
        public SimpleCommand SetMetricUnitOfMeasurementCommand => new SimpleCommand(SetMetricUnitOfMeasurement);
        public SimpleCommand SetImperialUnitOfMeasurementCommand => new SimpleCommand(SetImperialUnitOfMeasurement);

        #endregion

        #region Configuración Proxy
        /// <summary>
        /// A missing or empty setting string gives a fresh ProxyConfiguration instead of a
        /// deserialized one.
        /// </summary>
        private ProxyConfiguration _proxyConfiguration = !string.IsNullOrEmpty(SettingService.GetString(SettingKey.Proxy_Settings)) ? JsonConvert.DeserializeObject<ProxyConfiguration>(SettingService.GetString(SettingKey.Proxy_Settings)) : new ProxyConfiguration();

        public ProxyConfiguration ProxyConfiguration
        {
            get => _proxyConfiguration;
            set
            {
                ChangeProperty(ref _proxyConfiguration, value);
            }
        }

        private bool isProxyButtonEnabled;

        public bool IsProxyButtonEnabled
        {
            get => isProxyButtonEnabled;
            set { ChangeProperty(ref isProxyButtonEnabled, value); }
        }

        private bool _isProxyConnection;

        public bool IsProxyConnection
        {
            get => _isProxyConnection;
            set
            {
                ChangeProperty(ref _isProxyConnection, value);
                NotifyPropertyChanged(nameof(IsProxyConnection));
            }
        }

        private bool useProxy;
        public bool UseProxy
        {
            get => useProxy;
            set
            {
                // A real change copies the new value into IsProxyButtonEnabled. When switching
                // off, the clearing below sets it back to true if any cleared field was non-empty.
                if (value != useProxy) IsProxyButtonEnabled = value;
                // This runs before ChangeProperty. At this point useProxy is still true, so the
                // guard in UseProxyUser lets the call through and the user name and password are
                // cleared as well; storing useProxy first would leave the credentials in place.
                if (value == false)
                {
                    ProxyIpAddress = "";
                    ProxyPort = "";
                    UseProxyUser = false;
                }

                ChangeProperty(ref useProxy, value);
                NotifyPropertyChanged(nameof(UseProxy));
            }
        }

        private bool useProxyUser;
        public bool UseProxyUser
        {
            get => useProxyUser;
            set
            {
                // While no proxy is in use the value is dropped, and useProxyUser keeps whatever
                // it held.
                if (!UseProxy) return;

                if (value != useProxyUser) IsProxyButtonEnabled = true;
                if (value == false)
                {
                    ProxyUserName = "";
                    ProxyUserPassword = "";
                }

                ChangeProperty(ref useProxyUser, value);
                NotifyPropertyChanged(nameof(UseProxyUser));
            }
        }

        private string proxyIpAddress;
        public string ProxyIpAddress
        {
            get => proxyIpAddress;
            set
            {
                // Any differing value re-enables the apply button, including a field cleared to
                // empty; the four proxy text setters share this rule.
                if (value != proxyIpAddress) IsProxyButtonEnabled = true;
                ChangeProperty(ref proxyIpAddress, value);
            }
        }

        private string proxyPort;
        public string ProxyPort
        {
            get => proxyPort;
            set
            {
                if (value != proxyPort) IsProxyButtonEnabled = true;
                ChangeProperty(ref proxyPort, value);
            }
        }

        private string proxyUserName;
        public string ProxyUserName
        {
            get => proxyUserName;
            set
            {
                if (value != proxyUserName) IsProxyButtonEnabled = true;
                ChangeProperty(ref proxyUserName, value);

            }
        }

        private string proxyUserPassword;
        public string ProxyUserPassword
        {
            get => proxyUserPassword;
            set
            {
                if (value != proxyUserPassword) IsProxyButtonEnabled = true;
                ChangeProperty(ref proxyUserPassword, value);
            }
        }

        #endregion

        #region Visibility
        
        private bool _autoUpdatesHidden;
        private bool _proxySettingsHidden;
        private bool _defaultActionsHidden;
        private bool _unitMeasureHidden;

        public bool AutoUpdatesHidden
        {
            get => _autoUpdatesHidden;
            set
            {
                ChangeProperty(ref _autoUpdatesHidden, value);
            }
        }

        public bool ProxySettingsHidden
        {
            get => _proxySettingsHidden;
            set
            {
                ChangeProperty(ref _proxySettingsHidden, value);
            }
        }
        
        public bool DefaultActionsHidden
        {
            get => _defaultActionsHidden;
            set
            {
                ChangeProperty(ref _defaultActionsHidden, value);
            }
        }

        public bool UnitMeasureHidden
        {
            get => _unitMeasureHidden;
            set
            {
                ChangeProperty(ref _unitMeasureHidden, value);
            }
        }

        #endregion

        #region Override
        
        /// <summary>
        /// Recomputes section visibility each time the customization file object changes.
        /// </summary>
        private void CustomFileObjectChangedHandler(object sender, EventArgs e)
        {
            UpdateVisibilityBasedOnCustomFileObject();
        }

        private void UpdateVisibilityBasedOnCustomFileObject()
        {
            UnitMeasureHidden = CustomizationService.Instance.MustBeHidden(CustomizationItem.SettingsGeneralUnit);
            DefaultActionsHidden = CustomizationService.Instance.MustBeHidden(CustomizationItem.SettingsGeneralDefaultActions);

            // When VersionUtility.IsNetVersion is true, automatic updates and proxy are shown only
            // to a super user, and the customization file is not consulted for them.
            if (VersionUtility.IsNetVersion)
            {
                bool isSuperUser = UserService.Instance.User.IsSuperUser;

                AutoUpdatesHidden = !isSuperUser;
                ProxySettingsHidden = !isSuperUser;
            }
            else
            {
                // Otherwise the customization file decides for automatic updates, and the proxy
                // section is always shown.
                AutoUpdatesHidden = CustomizationService.Instance.MustBeHidden(CustomizationItem.SettingsGeneralAutomaticUpdates);
                ProxySettingsHidden = false;
            }
        }

        public override void OnViewUnloaded()
        {
            base.OnViewUnloaded();
            // Removes the static-event subscription taken in the constructor; otherwise the event
            // would keep this instance reachable and still handling changes after its view is
            // gone.
            CustomizationService.CustomFileObjectChanged -= CustomFileObjectChangedHandler;
        }
        #endregion

        #region Panel de Idioma

        private List<ValneviaCultureInfo> _supportedLanguages;
        public List<ValneviaCultureInfo> SupportedLanguages
        {
            get
            {
                // Loaded from CultureConfiguration on the first read and cached after that; the
                // setter replaces the list without raising a change notification.
                if (_supportedLanguages == null)
                {
                    _supportedLanguages = CultureConfiguration.SupportedLanguages;
                }

                return _supportedLanguages;
            }
            set
            {
                _supportedLanguages = value;
            }
        }

        private ValneviaCultureInfo _currentChosenLanguage;
        public ValneviaCultureInfo CurrentChosenLanguage
        {
            get
            {
                // Falls back to the configured language until the setter stores a choice.
                _currentChosenLanguage = _currentChosenLanguage ?? CultureConfiguration.CurrentChosenLanguage;
                return _currentChosenLanguage;
            }
            set
            {
                // Null and the language already active are ignored, so reselecting the current
                // entry saves nothing and shows no prompt.
                if ((value != null) && (value != CultureConfiguration.CurrentChosenLanguage))
                {
                    SettingService.UpdateSetting(SettingKey.ApplicationLanguage, true, value.ToString());
                    _currentChosenLanguage = value;
                    CultureConfiguration.CurrentChosenLanguage = value;
                    ValneviaLogger.WriteDebugLog("Culture Configuration changed!");

                    string askForRestartingMessage = string.Format(ConfigResources.LanguageChangeWantToRestartNow, System.Windows.Application.Current.MainWindow.Title);
                    // If the user answers later, the saved setting and CultureConfiguration keep
                    // the new language and only the restart is skipped. On confirmation the
                    // restart is queued on the UI dispatcher rather than awaited, so this setter
                    // returns before ApplicationUtility.Restart runs.
                    if (ValneviaMessageBox.Instance.AskForConfirmationDialog(askForRestartingMessage, AppResources.RestartNow.ToUpper(), AppResources.RestartLater.ToUpper()))
                    {
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(async () => 
                        {
                             await ApplicationUtility.Restart();
                        });
                    }
                }
            }
        }
        #endregion
        #region Panel Unidad de medida
        private string measurementDescription;

        public string MeasurementDescription
        {
            get
            {
                return measurementDescription;
            }
            set
            {
                ChangeProperty(ref measurementDescription, value);
            }
        }

        private bool? isMeasurementUnitIsMetric;
        public bool? IsMeasurementUnitIsMetric
        {
            get
            {
                // Copies CultureConfiguration.IsMetric on the first read. Every read also rewrites
                // MeasurementDescription, taking it from CultureConfiguration and not from the
                // field.
                if (isMeasurementUnitIsMetric == null) isMeasurementUnitIsMetric = CultureConfiguration.IsMetric;

                
                if (CultureConfiguration.IsMetric)
                {
                    // Set the description Metric ( Kgs and Meters )
                    MeasurementDescription = "(" + AppResources.Meters + ", " + AppResources.Kilos + ")";
                }
                else
                {
                    // set the description Imperial ( Inch and Pounds)
                    MeasurementDescription = "(" + AppResources.FeetInch + ", " + AppResources.Pounds + ")";
                }
                return isMeasurementUnitIsMetric;
            }
            set
            {
                // Returning on an equal value keeps repeated clicks on the same unit button from
                // saving and broadcasting again.
                if (value == isMeasurementUnitIsMetric) return;

                ChangeProperty(ref isMeasurementUnitIsMetric, value);


                 // The description uses the opposite of CultureConfiguration.IsMetric, read before
                 // the new value is saved below. For example, with the culture metric, choosing
                 // imperial gives the FeetInch and Pounds text. The choice depends on the culture
                 // flag, not on value.
                 if (!CultureConfiguration.IsMetric)
                 {
                    // Set the description Metric ( Kgs and Meters )
                    MeasurementDescription = "(" + AppResources.Meters + ", " + AppResources.Kilos + ")";
                 }
                 else
                 {
                    // set the description Imperial ( Inch and Pounds)
                    MeasurementDescription = "(" + AppResources.FeetInch + ", " + AppResources.Pounds + ")";
                 }
                // Saved with false as the flag argument, unlike the update keys. Listeners of
                // MeasurementUnitChanged then receive null as the event payload.
                SettingService.UpdateSetting(SettingKey.IsUnitOfMeasureMetric, false, value);
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.MeasurementUnitChanged, null);
            }
        }

        /// <summary>
        /// Target of SetImperialUnitOfMeasurementCommand; it goes through the property so the same
        /// save and broadcast take place.
        /// </summary>
        private void SetImperialUnitOfMeasurement()
        {
            IsMeasurementUnitIsMetric = false;
        }

        private void SetMetricUnitOfMeasurement()
        {
            IsMeasurementUnitIsMetric = true;
        }
        #endregion

        #region Paneles Actions
        public List<EnumObject<PatientDoubleClickAction>> PatientDoubleClickActions => EnumsLists.PatientDoubleClickActionList;

        private EnumObject<PatientDoubleClickAction> _patientDoubleClickActionSelectedValue;
        public EnumObject<PatientDoubleClickAction> PatientDoubleClickActionSelectedValue
        {
            get
            {
                // Read from settings only once; the stored enum is turned into its list wrapper
                // through EnumHelper.GetItemFromList.
                if (_patientDoubleClickActionSelectedValue == null)
                {
                    PatientDoubleClickAction patientAction = SettingService.GetSingle<PatientDoubleClickAction>(SettingKey.Patient_Double_Click_Action);
                    _patientDoubleClickActionSelectedValue = EnumHelper.GetItemFromList(patientAction);
                }

                return _patientDoubleClickActionSelectedValue;
            }
            set
            {
                ChangeProperty(ref _patientDoubleClickActionSelectedValue, value);
                // A null selection still updates the bound value but is not saved, so the stored
                // action stays as it was.
                if (value != null) SettingService.UpdateSetting(SettingKey.Patient_Double_Click_Action, false, value.EnumElement);
            }
        }

        #endregion

        private async Task UpdateProxyConfiguration()
        {
            // Built from the backing fields, which the bound properties write to; the third
            // argument is always true.
            ProxyConfigurationDTO proxyConfiguration = new ProxyConfigurationDTO(useProxy, useProxyUser,
                true, proxyIpAddress, proxyPort, proxyUserName,
                proxyUserPassword);

            // When ProxyService reports failure the button stays enabled, so the same values can
            // be sent again.
            if(await DrataRaDependencyInjector.Instance.Resolve<ProxyService>().UpdateProxyConfiguration(proxyConfiguration))
            {
                IsProxyButtonEnabled = false;
            }
            
            // En caso de detectar que no hay proxy configurado de usuario se vacía
            if (!useProxy) ProxyConfiguration = null;
        }

    }
}
