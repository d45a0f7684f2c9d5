/*
 * Collects application-wide constants and a few mutable static values: web service and account
 * page addresses, UI timing, validation patterns and limits for patient data, country code lists,
 * update file names and pop-up retry numbers. Most are compile-time constants or values fixed when
 * the type initializes. ApplicationType has a setter, and several static fields are not readonly.
 * AppName and the download-path method read the running application and the file system each time
 * they are called.
 */
using System;
using System.Windows;
using DrataRa.Enums;
using DrataRa.Helpers.GlobalVariables;
using ValneviaUtilities;

namespace DrataRa.Helpers.GlobalVariables
{
    public static class MiscellaneousVariables
    {
        internal const int SearchMillisecondsWait = 500;
        internal const int CanSkipRegistrationDays = 60;

        internal const string SpirometryHomeUrl = "https://portal.example/";

        #region Activation
        public const string ActivationShownUrl = "portal.example";
        /// <summary>
        /// Format string needing two arguments, {0} for the ProgIDactivation query value and {1}
        /// for Lang; passing fewer arguments to string.Format throws FormatException.
        /// </summary>
        internal const string ActivationStringUrl = "https://" + ActivationShownUrl + "/activation/?ProgIDactivation={0}&Lang={1}";
        /// <summary>
        /// Needs three format arguments: the path segment, the EmailUser value and the Lang value.
        /// </summary>
        internal const string ActivationStringWithEmailUrl = "https://" + ActivationShownUrl + "/register/activation/{0}?EmailUser={1}&Lang={2}";
        internal const string OfflineGetActivationCodeUrl = "https://" + ActivationShownUrl + "/softwares";
        internal const int ActivationCodeLength = 9;
        #endregion

        #region Password Recovery
        /// <summary>
        /// Constant interpolation of a constant string; unlike the format strings below, it carries
        /// no scheme prefix.
        /// </summary>
        public const string PasswordRecoveryUrl = $"{ActivationShownUrl}/getpassword";
        internal const string PasswordRecoveryStringUrl = "https://" + ActivationShownUrl + "/getpassword/{0}?Lang={1}";
        internal const string PasswordRecoveryWithEmailUrl = "https://" + ActivationShownUrl + "/getpassword/{0}?EmailUser={1}&Lang={2}";
        #endregion

        #region UI
        internal const double LoadingOpacityMinValue = 0.3;
        internal static readonly Duration LoadingOpacityDuration = new Duration(TimeSpan.FromMilliseconds(500));

        internal static ApplicationType ApplicationType { get; set; }

        /// <summary>
        /// Read on every access; it needs a running WPF application whose main window is already
        /// set, otherwise it throws NullReferenceException.
        /// </summary>
        internal static string AppName => Application.Current.MainWindow.Title;
        #endregion

        #region App Service URLs
        internal const string ValneviaSpiroAuthenticationWebApiUrl = "https://portal.example/miridentityauth/";
        internal const string ValneviaSpiroWebApiUrl = "https://portal.example/mircorewebapi/v1/";
        internal const string ValneviaSpiroWebApiUrlV2 = "https://portal.example/mircorewebapi/v2/";
        internal const string ValneviaSpiroWebApiUrlV3 = "https://portal.example/mircorewebapi/v3/";
        internal const string ValneviaSpiroWebApiUrlV4 = "https://portal.example/mircorewebapi/v4/";
        internal const string ValneviaSpiroWebApiUrlV5 = "https://api.example/api/apps/valnevia-spiro/2.x/";
        internal const string ValneviaSpiroWebApiUrlV6 = "https://api.example/api/apps/valnevia-spiro/old/";

        #endregion
        #region MyVALNEVIA
        internal const string MyVALNEVIABuyPlatinum = "https://portal.example/Identity/Account/Manage/Cart";
        internal const string MyVALNEVIADownload32BitImporter = "https://portal.example/Identity/Account/Manage/Cart";
        #endregion
        #region Image management

        internal const float MaxImageSize = 5f; //MB

        /// <summary>
        /// Returns the downloads subfolder of the app data folder and creates it when missing, so
        /// callers can write into it without checking.
        /// </summary>
        public static string GetVALNEVIADownloadPath()
        {
            string downloadRootPath = System.IO.Path.Combine(ValneviaFilePaths.ValneviaSpiroMainAppDataFolder, "downloads");
            if (!System.IO.Directory.Exists(downloadRootPath))
            {
                System.IO.Directory.CreateDirectory(downloadRootPath);
            }
            return downloadRootPath;
        }

        #endregion
        #region Regex
        public const string EMAIL_REGEX_PATTERN =
                                 @"^[\w!#$%&'*+\-/=?\^_`{|}~]+(\.[\w!#$%&'*+\-/=?\^_`{|}~]+)*@" +
                                 @"((([\-\w]+\.)+[a-zA-Z]{2,4})|(([0-9]{1,3}\.){3}[0-9]{1,3}))$";
        /// <summary>
        /// Requires a leading plus and a country code from the listed alternatives, then up to 13
        /// more digits, each optionally preceded by non-word characters such as spaces or dashes,
        /// ending in a digit; for example +39 06 1234 matches, and the same number without the plus
        /// does not.
        /// </summary>
        public const string PHONE_NUMBER_REGEX_PATTERN = @"^\+((?:9[679]|8[035789]|6[789]|5[90]|42|3[578]|2[1-689])|9[0-58]|8[1246]|6[0-6]|5[1-8]|4[013-9]|3[0-469]|2[70]|7|1)(?:\W*\d){0,13}\d$";

        public const int SPIRO_SESSION_DURATION = 3;

        public const int MinPatientWeight = 1; //Kg
        public const int MaxPatientWeight = 450; //Kg

        public const int MinPatientHeight = 25; //Cm
        public const int MaxPatientHeight = 250; //Cm

        public const int MinPatientAgeForSpirometryTest = 3;
        #endregion
        #region 6MWT
        /// <summary>
        /// Five seconds; the field is static but not readonly, so code anywhere in the assembly can
        /// change it at run time.
        /// </summary>
        internal static TimeSpan MinimumOximetrySessionDuration = new TimeSpan(0, 0, 5);
        #endregion
        #region User Settings

        /// <summary>
        /// Twenty seconds; the field is public and not readonly, so it can be changed at run time.
        /// </summary>
        public static TimeSpan HTTP_REQUEST_TIMEOUT = new TimeSpan(0, 0, 20);
        #endregion
        #region Country lists
        /// <summary>
        /// Three-letter ISO 3166 country codes. This field is not readonly, so the whole array can
        /// be replaced, and in both lists the elements themselves can be overwritten.
        /// </summary>
        public static string[] CountryWithoutSecondLicenceAgreement = new string[] {
                "CAN",
                "CHN",
                "JPN",
                "USA",
                "AUS"
            };
        public static readonly string[] CountryForFranceImportMarketing = new string[] {
                "FRA", "BEN", "BFA", "COD", "CIV", "GAB", "GIN", "MLI", "NER", "CMR",
                "DZA", "MAR", "TUN", // Maghreb
                "GLP", "MTQ", "REU", "MYT", "NCL", "PYF", "BLM", "MAF", "SPM", "WLF", // Odm Com
                "BEL", "MCO" // Others
            };
        #endregion

        #region Update Downloading
        public static readonly string SetupFileName = "setup.exe";
        public static readonly string TempSetupFileName = "tempsetupfile.exe";
        #endregion

        #region Pop-ups

        public static readonly int AutomaticFeedbackRequests = 3;

        public static readonly int PlatinumInputRetryNumberBeforeDelay = 3;

        public static readonly int PlatinumInputMinutesDelay = 15;

        public static readonly int PlatinumInputMinutesWindow = 5;

        /// <summary>
        /// Evaluated once when the class is initialized, giving local midnight of that day; it
        /// stays fixed for the rest of the process even after the date changes.
        /// </summary>
        public static readonly DateTime PhpReferenceDate = DateTime.Now.Date;

        #endregion
    }
}
