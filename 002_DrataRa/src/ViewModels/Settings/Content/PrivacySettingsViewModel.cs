/*
 * Backs the privacy settings page with one boolean property for each anonymization, survey,
 * like-icon and improvement-program option. Every value is read once when the view model is built.
 * Most of them come from the user's settings and are written back through SettingService on each
 * change. The improvement-program flag is instead read from and written to a license configuration
 * file at its default path. A LanguageChanged subscription makes the view re-read
 * IsPlatinumVersion.
 */
using SyviVia.Enums;
using ValneviaUtilities;
using DrataRa.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Services;

namespace DrataRa.ViewModels.Settings.Content
{
    /// <summary>
    /// View Model for Privacy settings.
    /// </summary>
    internal class PrivacySettingsViewModel : DesertViewModel
    {
        /// <summary>
        /// Each of these fields takes the user's stored value at construction and is not re-read
        /// afterwards.
        /// </summary>
        private bool exportAnonimousPDF = UserService.Instance.GetBooleanSetting(SettingKey.Anonymize_PDF);
        private bool exportAnonimousDB = UserService.Instance.GetBooleanSetting(SettingKey.Anonymize_Database);
        private bool exportAnonimousXLS = UserService.Instance.GetBooleanSetting(SettingKey.Anonymize_Excel);
        private bool printAnonimousReport = UserService.Instance.GetBooleanSetting(SettingKey.Anonymize_Report);
        private bool partecipateToSurveys = UserService.Instance.GetBooleanSetting(SettingKey.Participate_To_Surveys);
        private bool hideLikeIcons = UserService.Instance.GetBooleanSetting(SettingKey.HideLikeIcons);
        /// <summary>
        /// Read from the configuration file at its default path rather than from user settings.
        /// </summary>
        private bool improveProgram = ValneviaSpiroProLicenseConfigFile.GetFileFromDefaultPath(true).ParticipatesToImprovementProgram;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrivacySettingsViewModel"/> class.
        /// </summary>
        public PrivacySettingsViewModel() : base(DesertEvent.LanguageChanged)
        {
        }

        /// <summary>
        /// Static pass-through to VersionUtility; it is re-notified on language change so bindings
        /// refresh.
        /// </summary>
        public static bool IsPlatinumVersion => VersionUtility.IsPlatinumVersion;

        public bool ExportAnonimousPDF
        {
            get => exportAnonimousPDF;
            set
            {
                // Updates the bound value first, then persists the same value under its setting
                // key.
                ChangeProperty(ref exportAnonimousPDF, value);
                SettingService.UpdateSetting(SettingKey.Anonymize_PDF, true, value);
            }
        }
        public bool ExportAnonimousDB
        {
            get => exportAnonimousDB;
            set
            {
                ChangeProperty(ref exportAnonimousDB, value);
                SettingService.UpdateSetting(SettingKey.Anonymize_Database, true, value);
            }
        }
        public bool ExportAnonimousXLS
        {
            get => exportAnonimousXLS;
            set
            {
                ChangeProperty(ref exportAnonimousXLS, value);
                SettingService.UpdateSetting(SettingKey.Anonymize_Excel, true, value);
            }
        }
        public bool PrintAnonimousReport
        {
            get => printAnonimousReport;
            set
            {
                ChangeProperty(ref printAnonimousReport, value);
                SettingService.UpdateSetting(SettingKey.Anonymize_Report, true, value);
            }
        }

        public bool PartecipateToSurveys
        {
            get => partecipateToSurveys;
            set
            {
                ChangeProperty(ref partecipateToSurveys, value);
                SettingService.UpdateSetting(SettingKey.Participate_To_Surveys, true, value);
            }
        }
        public bool HideLikeIcons
        {
            get => hideLikeIcons;
            set
            {
                ChangeProperty(ref hideLikeIcons, value);
                SettingService.UpdateSetting(SettingKey.HideLikeIcons, true, value);
                NotifyPropertyChanged(nameof(HideLikeIcons));
            }
        }

        public bool ImproveProgram
        {
            get => improveProgram;
            set
            {
                ChangeProperty(ref improveProgram, value);
                // Writes a fresh configuration object holding only these two values, marking the
                // user agreement as accepted; the asynchronous write is not awaited.
                new ValneviaSpiroProLicenseConfigFile()
                {
                    ParticipatesToImprovementProgram = value,
                    UserAgreementAccepted = true
                }.WriteFileToDefaultPathAsync();
            }
        }

        /// <inheritdoc />
        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);
            // Other events are left to the base handling only.
            if (appEvent == DesertEvent.LanguageChanged)
            {
                NotifyPropertyChanged(nameof(IsPlatinumVersion));
            }
        }
    }
}
