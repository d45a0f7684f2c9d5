/*
 * Tracks which edition, Gold or Platinum, and which features the program runs with, and derives
 * version strings, licence checks and banner text from that state. The edition is read lazily from
 * the first ';'-separated field of a stored setting and then cached. A non-Gold code is kept only
 * when the stored activation program ID matches the current CPU; otherwise the settings fall back
 * to Gold. Feature lists live only in memory: SetVersionAndFeatures and SetAsNetVersion fill them,
 * and the Is...Enabled and Is...Available properties read them. The stored expiration date drives
 * DaysLeft, DaysLeftText and CheckPlatinumExpiration, which returns to Gold through
 * ReturnToGoldVersion. Edition and offline changes raise AppearanceBannerChanged so the banner can
 * redraw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using SyviVia.Enums;
using ZalvaZa;
using RenteVel;
using ValneviaUtilities;
using DrataRa.Enums;
using DrataRa.Extensions;
using DrataRa.Helper;
using DrataRa.Helpers.GlobalVariables;
using DrataRa.Helpers.Services;
using DrataRa.Properties;
using DrataRa.ViewModels;
using DrataRa.Views;
using DrataRa.Views.Activation;
using AppResources = DrataRa.Properties.AppResources;
using AppResources2 = DrataRa.Properties.AppResources2;
using AppResources4 = DrataRa.Properties.AppResources4;

namespace DrataRa.Services
{
    /// <summary> Represents a VALNEVIA Spiro instance functionality and features </summary>
    internal static class VersionUtility
    {
        #region Members

        /// <summary>
        /// Edition code for Gold, kept in the first ';'-separated field of the version setting; a
        /// blank setting is read as this value.
        /// </summary>
        public const string GoldVersionCode = "gold";

        /// <summary>
        /// Used both as the required three-character prefix of a licence code and as the short
        /// edition label in ProductVersionComplete.
        /// </summary>
        public const string PlatinumVersionCode = "PLT";
        /// <summary>
        /// Total licence code length, prefix included; ValidatePlatinumLicenceCode reads fixed
        /// positions 3 to 7, so this value and those offsets must change together.
        /// </summary>
        public const byte PlatinumLicenseCodeLength = 8;

        /// <summary> The number of days before expiry from which the remaining days are shown in the banner</summary>
        private const int VersionLimitDays = 90;

        /// <summary>
        /// Features switched on for this run; held only in memory and emptied whenever
        /// SetVersionAndFeatures ends with a non-Platinum edition.
        /// </summary>
        private static List<ValneviaSpiroFeature> _enabledFeatures = new List<ValneviaSpiroFeature>();
        /// <summary>
        /// Features the licence allows; this class only ever adds to it, and ArtiQ can be enabled
        /// only once it is listed here.
        /// </summary>
        private static List<ValneviaSpiroFeature> _availableFeatures = new List<ValneviaSpiroFeature>();

        /// <summary>
        /// Null until IsOfflineVersion first reads the setting; after that the cached value is used
        /// until SetOfflineVersion replaces it.
        /// </summary>
        private static bool? _isOfflineVersion;
        /// <summary>
        /// Null until the SpiroVersionType getter first resolves the edition; the setter writes
        /// only this cache, never the stored setting.
        /// </summary>
        private static ValneviaSpiroVersionType? _valneviaSpiroVersionType;

        #endregion Members

        #region Properties

        public static bool IsPlatinumVersion => IsVersionType(ValneviaSpiroVersionType.Platinum);
        public static bool IsNetVersion => IsFeatureEnabled(ValneviaSpiroFeature.Net);
        public static bool IsSecondOpinionEnabled => IsFeatureEnabled(ValneviaSpiroFeature.SecondOpinion);
        public static bool IsPlatinumOptionDisabled => PlatinumOptionMustBeDisabled();
        /// <summary>
        /// Reads the setting on every access, without caching.
        /// </summary>
        public static ProtocolSpecificProvider CurrentSpecificProvider => GetCurrentSpecificProvider();
        /// <summary>
        /// Each access builds a new bitmap when the provider matches and returns null otherwise.
        /// </summary>
        public static ReportManufacturerLogo CurrentPrintoutLogo => GetCurrentPrintoutLogo();
        public static bool IsArtiQAvailable => IsFeatureAvailable(ValneviaSpiroFeature.ArtiQ01);
        public static bool IsArtiqEnabled => IsFeatureEnabled(ValneviaSpiroFeature.ArtiQ01);
        public static bool IsOmnidocEnabled => IsFeatureEnabled(ValneviaSpiroFeature.Omnidoc);

        private static ValneviaSpiroVersionType SpiroVersionType
        {
            get
            {
                // Once resolved, the cached edition is returned and the settings are not read
                // again.
                if (_valneviaSpiroVersionType != null)
                    return (ValneviaSpiroVersionType)_valneviaSpiroVersionType;

                var ver = SettingService.GetString(SettingKey.ValneviaSpiroVersionAndFeatures);

                // Only the text before the first ';' names the edition, so a value of "gold;..."
                // resolves to Gold.
                var versionCode = string.IsNullOrWhiteSpace(ver) ? GoldVersionCode : ver.Split(';')[0];

                // Exact, case-sensitive comparison with the Gold code.
                if (versionCode.Equals(GoldVersionCode))
                    _valneviaSpiroVersionType = ValneviaSpiroVersionType.Gold;
                else if (ProgramIDutility.IsProgramIdGeneratedFromCurrentCpu(SettingService.GetString(SettingKey.Program_Id_For_Activation)))
                    _valneviaSpiroVersionType = ValneviaSpiroVersionType.Platinum;
                else
                {
                    // A non-Gold code whose stored activation program ID was not generated from
                    // this CPU ends as Gold: the edition setting is reset and a fresh activation
                    // program ID is stored, which ties Platinum to the machine that produced the
                    // ID.
                    _valneviaSpiroVersionType = ValneviaSpiroVersionType.Gold;
                    SettingService.ResetSettingToDefault(SettingKey.ValneviaSpiroVersionAndFeatures);
                    var DisableSpiroCode = ProgramIDutility.GenerateProgramID(ProgramIDutility.ProgramID_Type.Activation);
                    SettingService.UpdateSetting(SettingKey.Program_Id_For_Activation, true, DisableSpiroCode);
                }

                return (ValneviaSpiroVersionType)_valneviaSpiroVersionType;
            }
            // SetVersion uses this to update the cache before it persists anything itself.
            set => _valneviaSpiroVersionType = value;
        }

        /// <summary> Indicates how many days the customer has left to upgrade to a Platinum version </summary>
        public static double DaysLeft
        {
            get
            {
                // Gold without Net returns -1 without reading the expiration date.
                if (!IsPlatinumVersion && !IsNetVersion)
                    return -1;

                var date = GlobalSettingService.Instance.GetDateTimeSetting(SettingKey.PlatinumExpirationDate);
                // Only the date parts are subtracted, so the hour is ignored: an expiration date
                // twelve days after today gives 12.
                TimeSpan daysLeft = date.Date - DateTime.Now.Date;

                return daysLeft.TotalDays;
            }
        }

        /// <summary> Text to display in the banner on how long the customer has left to upgrade to a Platinum version</summary>
        public static string DaysLeftText
        {
            get
            {
                if (!IsPlatinumVersion && !IsNetVersion)
                    return AppResources4.YouAreUsingFreeVersion;

                // More than 90 days left gives no banner text; for example, 120 gives empty and 30
                // gives the formatted message with 30.
                if (DaysLeft > VersionLimitDays)
                    return string.Empty;

                return string.Format(AppResources4.YouPlatinumLicenseExpiresIn, DaysLeft);
            }
        }

        #endregion Properties

        #region Subroutines

        /// <summary>
        /// Adds Net at most once; it is not persisted, and SetVersionAndFeatures clears it if that
        /// call ends with a non-Platinum edition.
        /// </summary>
        public static void SetAsNetVersion()
        {
            if (!_enabledFeatures.Contains(ValneviaSpiroFeature.Net))
                _enabledFeatures.Add(ValneviaSpiroFeature.Net);
        }

        /// <summary> Checks Compability: if the software can still run in the current version </summary>
        /// <returns>Is the software compatible with the current version ?</returns>
        public static bool CheckVersionsCompliance()
        {
            // Every version is reported as compatible.
            return true;
        }

        public static string ProductVersionNumber(bool withBuild = false)
        {
            try
            {
                // Reads the version resource of the executing assembly's file; any exception here
                // yields an empty string.
                var fvi = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                // A product version of 3.2.15 gives "3.2", or "3.2.15" when withBuild is true; a
                // file without a product version gives empty.
                var version = fvi.ProductVersion != null ? $"{fvi.ProductMajorPart}.{fvi.ProductMinorPart}" : string.Empty;
                if (fvi.ProductVersion != null)
                {
                    if (withBuild)
                        version += $".{fvi.ProductBuildPart}";
                }

                return version;
            }
            catch
            {
                return string.Empty;
            }
        }

        public static string ProductVersionComplete(bool withBuild = false, bool withVerboseEdition = true)
        {
            var netEditionSuffix = string.Empty;
            // The suffix appears only in the Platinum branch below; a Gold edition with Net shows
            // just the number.
            if (IsNetVersion)
                netEditionSuffix = "NET";

            var fullversion = "";
            // Platinum with Net gives "3.2 - Platinum NET", and without Net "3.2 - Platinum " with
            // a trailing space; withVerboseEdition false puts "PLT" in place of "Platinum".
            if (SpiroVersionType == ValneviaSpiroVersionType.Platinum)
            {
                var edition = withVerboseEdition ? "Platinum" : PlatinumVersionCode;
                fullversion = ProductVersionNumber(withBuild) + " - " + edition + " " + netEditionSuffix;
            }
            else
                fullversion = ProductVersionNumber(withBuild) ?? "";

            return fullversion;
        }

        /// <summary> Gets the version major number: xxx.[] </summary>
        /// <returns>The version major number: xxx.[]</returns>
        public static string ProductVersionMajorNumber()
        {
            try
            {
                var fvi = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                // Major part only, e.g. "3" for 3.2.15.
                return fvi.ProductVersion != null ? fvi.ProductMajorPart.ToString() : string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary> Gets the version minor number: [].xxx </summary>
        /// <returns>The version minor number: [].xxx</returns>
        public static string ProductVersionMinorNumber()
        {
            try
            {
                var fvi = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                // Minor part only, e.g. "2" for 3.2.15.
                return fvi.ProductVersion != null ? fvi.ProductMinorPart.ToString() : string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary> Gets the version build number: [].[].xxx </summary>
        /// <returns>The version build number: [].[].xxx</returns>
        public static string ProductVersionBuildNumber()
        {
            try
            {
                var fvi = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                // Build part only, e.g. "15" for 3.2.15.
                return fvi.ProductVersion != null ? fvi.ProductBuildPart.ToString() : string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        public static void SetVersion(ValneviaSpiroVersionType newSpiroVersion, bool saveInDb = true)
        {
            // Reading SpiroVersionType can run its lazy resolution first; an unchanged edition
            // saves nothing and raises no event.
            if (newSpiroVersion == SpiroVersionType) return;

            // The cache is updated before any saving, so the getter reports the new edition even
            // when saveInDb is false.
            SpiroVersionType = newSpiroVersion;

            if (saveInDb)
            {
                var ver = SettingService.GetString(SettingKey.ValneviaSpiroVersionAndFeatures);

                var newVersionValue = string.Empty;

                if (string.IsNullOrWhiteSpace(ver))
                    newVersionValue = newSpiroVersion.ToCustomString();
                else
                {
                    // The text before the first ';' is replaced with the new edition code, and any
                    // later fields are kept.
                    var oldValues = ver.Split(';')[0];
                    newVersionValue = ver.Replace(oldValues, newSpiroVersion.ToCustomString());
                }

                SettingService.UpdateSetting(SettingKey.ValneviaSpiroVersionAndFeatures, true, newVersionValue);
            }

            // Raised for every actual edition change, whether saved or not.
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.AppearanceBannerChanged, null);
        }

        /// <summary> Specifies whether this SPiro is off-line version or not.
        /// </summary>
        /// <returns> true if this spiro is offline version, false otherwise </returns>
        public static bool IsOfflineVersion()
        {
            // The first call reads the setting and caches it; later calls return the cache.
            if (_isOfflineVersion == null)
            {
                bool offline = SettingService.GetBoolean(SettingKey.ValneviaSpiroOfflineVersion);
                _isOfflineVersion = offline;
                return offline;
            }

            return _isOfflineVersion.GetValueOrDefault();
        }

        /// <summary> Sets whether this SPiro is off-line version or not.
        /// </summary>
        /// <param name="isOffline"> specifies if true </param>
        public static void SetOfflineVersion(bool isOffline = true)
        {
            // The setting is written before the cache is updated, then the banner is notified.
            SettingService.UpdateSetting(SettingKey.ValneviaSpiroOfflineVersion, true, isOffline);
            _isOfflineVersion = isOffline;
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.AppearanceBannerChanged, null);
        }

        #endregion Subroutines

        #region Functions

        public static string GetProductNameAndVersion(bool withBuild = false)
        {
            // Application name, a space, then the ProductVersionComplete text with its default
            // verbose edition label.
            return AppResources._AppName + " " + ProductVersionComplete(withBuild);
        }

        /// <summary> Checks if there is an update available by given the new release's version to check if it's
        /// greater than the current version on software
        /// </summary>
        /// <param name="newUpdateVersion"> the new version of software </param>
        /// <returns> true if the new version is greater than current version, false otherwise </returns>
        public static bool IsUpdateNeeded(string newUpdateVersion)
        {
            // A null or empty version never asks for an update.
            if (string.IsNullOrEmpty(newUpdateVersion))
                return false;

            // Expects at least three dot-separated parts; a part that is not a number parses as 0.
            var newV = newUpdateVersion.Split('.');
            int newMajor;
            int newMinor;
            int newBuild;
            int.TryParse(newV[0], out newMajor);
            int.TryParse(newV[1], out newMinor);
            int.TryParse(newV[2], out newBuild);

            try
            {
                var fvi = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

                // The current version comes from the running file's FileVersion, not its
                // ProductVersion.
                if (fvi.FileVersion == null)
                    return false;

                var currentV = fvi.FileVersion.Split('.');
                int currentMajor;
                int currentMinor;
                int currentBuild;
                int.TryParse(currentV[0], out currentMajor);
                int.TryParse(currentV[1], out currentMinor);
                int.TryParse(currentV[2], out currentBuild);

                bool isUpdateNeeded = false;

                // Compares major, then minor, then build: "3.3.0" against a current 3.2.7 is true
                // on minor, "3.2.9" is true on build, and a build of 0 never wins.
                if (newMajor > currentMajor)
                    return true;
                if (newMajor == currentMajor)
                {
                    if (newMinor > currentMinor)
                        return true;
                    if (newMinor == currentMinor && newBuild != 0 && newBuild > currentBuild)
                        return true;
                }

                // Reached for equal or older versions; the variable is never set to true, so the
                // result is false.
                return isUpdateNeeded;
            }
            catch
            {
                return false;
            }
        }

        /// <summary> Checks whether there is a setup file in disk that has a greater version
        /// than the software's current version
        /// </summary>
        /// <returns> true if the avaiable version is greater than the software's current version, false otherwise </returns>
        public static bool IsThereNewSetupFileAlreadyDownloaded()
        {
            // if the file is found in disk and the file version is not greater than the current version
            // then deletes the file from disk, this
            // would tell the sofware that there is no need to update at this point

            var setupLocationInDisk = Path.Combine(MiscellaneousVariables.GetVALNEVIADownloadPath(),
                                                   MiscellaneousVariables.SetupFileName);

            // No setup file on disk means no update is pending.
            if (!File.Exists(setupLocationInDisk))
                return false;

            try
            {
                FileVersionInfo fileInfo = FileVersionInfo.GetVersionInfo(setupLocationInDisk);

                if (fileInfo != null)
                {
                    // The setup's ProductVersion is compared against this program's FileVersion
                    // through IsUpdateNeeded.
                    if (IsUpdateNeeded(fileInfo.ProductVersion))
                    {
                        return true;
                    }
                    // A setup that is not newer is deleted, so later calls find nothing; if
                    // deletion throws, the catch returns false.
                    File.Delete(setupLocationInDisk);
                    return false;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary> Compares two software version to find out which one is greater </summary>
        /// <param name="ver1"> First numberic version string </param>
        /// <param name="ver2"> Second version string </param>
        /// <returns> 1 if ver2 is greater, 0 otherwise </returns>
        public static int CompareVersion(string ver1, string ver2)
        {
            // Each string needs at least three dot-separated parts; a part that is not a number
            // counts as 0.
            var xv = ver1.Split('.');
            int x1;
            int x2;
            int x3;
            int.TryParse(xv[0], out x1);
            int.TryParse(xv[1], out x2);
            int.TryParse(xv[2], out x3);

            var yv = ver2.Split('.');
            int y1;
            int y2;
            int y3;
            int.TryParse(yv[0], out y1);
            int.TryParse(yv[1], out y2);
            int.TryParse(yv[2], out y3);

            // Reports only whether ver2 is newer: "1.4.2" against "1.4.3" gives 1, while an equal
            // or older ver2, such as "1.5.0" against "1.4.9", gives 0; a build of 0 in ver2 is
            // never counted as newer.
            if (y1 > x1)
                return 1;
            if (y1 == x1)
            {
                if (y2 > x2)
                    return 1;

                if (y2 == x2)
                {
                    if (y3 > 0 && y3 > x3)
                        return 1;
                }
            }
            return 0;
        }

        #endregion Functions

        #region Platinum Helpers

        /// <summary> Checks the platinum expiration. </summary>
        public static void CheckPlatinumExpiration(bool refreshBanner = true)
        {
            // there is no need to check if version does not require it
            if (IsPlatinumVersion)
            {
                var deadline = GlobalSettingService.Instance.GetDateTimeSetting(SettingKey.PlatinumExpirationDate);
                var today = DateTime.Now;

                // Unlike DaysLeft, this compares the full current time of day with the stored
                // value.
                if (today > deadline)
                    ReturnToGoldVersion();
            }

            // The banner refresh runs for every edition and is skipped without error when no
            // banner view model instance exists.
            if (refreshBanner)
                BannerViewModel.CurrentInstance?.UpdateBanner(false);
        }

        public static void SetVersionAndFeatures(DateTime? expirationDate, string[] features, string[] availableFeatures)
        {
            // If Gold but this new license code should set it as a Platinum one. Change to Platinum version
            if (!IsPlatinumVersion)
            {
                // With a null expiration, the lifted comparison below is false, so the edition
                // stays Gold.
                var date = expirationDate?.Date;
                var today = DateTime.Today;
                // A date equal to today still counts as valid.
                if (date >= today)
                {
                    SetVersion(ValneviaSpiroVersionType.Platinum);
                    SettingService.UpdateSetting(SettingKey.PlatinumExpirationDate, true, expirationDate.Value);
                }
            }

            // There is a Platinum previously set. Check whether thi new license code replaces the current configuration or not
            // if not return to the previous settup
            else
            {
                // A null or past date reverts Platinum to Gold; a valid date keeps Platinum, and
                // this branch writes no new expiration date.
                if (expirationDate == null || expirationDate?.Date < DateTime.Today)
                    ReturnToGoldVersion();
            }

            // Set what functionality is available
            if (availableFeatures.Contains("ARTIQ") && !_availableFeatures.Contains(ValneviaSpiroFeature.ArtiQ01))
                _availableFeatures.Add(ValneviaSpiroFeature.ArtiQ01);

            // Like the ARTIQ check above, codes must match exactly and case-sensitively; features
            // are only added, so a code missing from a later call does not remove an earlier one.
            if (availableFeatures.Contains("MSE") && !_availableFeatures.Contains(ValneviaSpiroFeature.SecondOpinion))
                _availableFeatures.Add(ValneviaSpiroFeature.SecondOpinion);

            if (availableFeatures.Contains("OMNIDOC") && !_availableFeatures.Contains(ValneviaSpiroFeature.Omnidoc))
                _availableFeatures.Add(ValneviaSpiroFeature.Omnidoc);

            // Set what functionality is enabled
            if (IsPlatinumVersion)
            {
                // Availability is filled above, before this check, so ArtiQ listed in the same
                // call can be enabled at once; MSE and OMNIDOC need no availability.
                if (IsArtiQAvailable)
                {
                    if (features.Contains("ARTIQ") && !_enabledFeatures.Contains(ValneviaSpiroFeature.ArtiQ01))
                        _enabledFeatures.Add(ValneviaSpiroFeature.ArtiQ01);
                }

                if (features.Contains("MSE") && !_enabledFeatures.Contains(ValneviaSpiroFeature.SecondOpinion))
                    _enabledFeatures.Add(ValneviaSpiroFeature.SecondOpinion);

                // Features that are already enabled stay on when missing from features; only a
                // non-Platinum result clears the whole list, Net included.
                if (features.Contains("OMNIDOC") && !_enabledFeatures.Contains(ValneviaSpiroFeature.Omnidoc))
                    _enabledFeatures.Add(ValneviaSpiroFeature.Omnidoc);
            }
            else
                _enabledFeatures.Clear();
        }

        //Check Driver Installation for X32 or X64 Windows OS
        public static int CheckDriverInstallation()
        {
            // Picks "64" with "x64" or "32" with "x86" to build the driver path under the
            // application's base directory.
            var OsIs64 = Environment.Is64BitOperatingSystem;
            var bitValue = OsIs64 ? "64" : "32";
            var platformCodeValue = OsIs64 ? "x64" : "x86";

            using (var exeProcess = new Process())
            {
                try
                {
                    string driverpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ValneviaFilePaths.ValneviaSpiroDriverRelativePath(bitValue, platformCodeValue));
                    if (File.Exists(driverpath))
                    {
                        // msiexec /i installs the package, and /qb runs it with basic progress UI
                        // only.
                        exeProcess.StartInfo = new ProcessStartInfo("MsiExec.exe")
                        {
                            Arguments = "/i \"" + driverpath + "\" /qb"
                        };
                        exeProcess.Start();
                        // Blocks the caller until the installer exits, then returns its exit code
                        // unchanged.
                        exeProcess.WaitForExit();
                        return exeProcess.ExitCode;
                    }
                }
                catch
                {
                    return -1;
                }
                // A missing driver file returns -1, the same value as an exception.
                return -1;
            }
        }

        public static void ReturnToGoldVersion()
        {
            // The stored expiration date is cleared first; SetVersion then saves Gold and raises
            // the banner event, or does nothing more if the edition is already Gold.
            SettingService.ResetSettingToDefault(SettingKey.PlatinumExpirationDate);

            // change back to Gold
            SetVersion(ValneviaSpiroVersionType.Gold);
        }

        #endregion Platinum Helpers

        #region Activation

        public static bool ValidatePlatinumLicenceCode(string platinumLicenseNumber, out string error)
        {
            // An empty error string marks success, and the final return depends on it.
            error = string.Empty;

            if (string.IsNullOrWhiteSpace(platinumLicenseNumber))
            {
                error = AppResources2.PlatinumEmptyLicence;
                return false;
            }

            // Checking the length first keeps the later substring and span reads in range.
            if (platinumLicenseNumber.Length != PlatinumLicenseCodeLength)
            {
                error = AppResources2.PlatinumNotCorrectLicense;
                return false;
            }

            // The prefix must equal "PLT" exactly, case included.
            if (!platinumLicenseNumber.Substring(0, 3)
                .Equals(PlatinumVersionCode))
            {
                error = AppResources2.PlatinumNotCorrectLicense;
                return false;
            }

            // The checks below do not return early, and each failure sets the same message:
            // positions 3, 5 and 7 must be digits and 4 and 6 must not, so "PLT1A2B3" passes and
            // "PLT12345" fails.
            if (!int.TryParse(platinumLicenseNumber.AsSpan(3, 1), out var _))
                error = AppResources2.PlatinumNotCorrectLicense;

            if (int.TryParse(platinumLicenseNumber.AsSpan(4, 1), out var _))
                error = AppResources2.PlatinumNotCorrectLicense;

            if (!int.TryParse(platinumLicenseNumber.AsSpan(5, 1), out var _))
                error = AppResources2.PlatinumNotCorrectLicense;

            if (int.TryParse(platinumLicenseNumber.AsSpan(6, 1), out var _))
                error = AppResources2.PlatinumNotCorrectLicense;

            if (!int.TryParse(platinumLicenseNumber.AsSpan(7, 1), out var _))
                error = AppResources2.PlatinumNotCorrectLicense;

            return error == string.Empty;
        }

        public static void ShowPlatinumActivationWindow()
        {
            // The offline case uses a modal window and dims the main window to half opacity until
            // ShowDialog returns.
            if (IsOfflineVersion())
            {
                Application.Current.MainWindow.Opacity = 0.5;

                OfflineActivationWindow offlineActWindow = new OfflineActivationWindow
                {
                    Owner = Application.Current.MainWindow
                };
                offlineActWindow.ShowDialog();
                Application.Current.MainWindow.Opacity = 1;
            }
            else
                PopupUtility.ShowNewPopup(new PlatinumEnablingUserControl(), PopupType.GENERAL_POPUP);
        }

        #endregion Activation

        #region Private methods

        private static bool IsVersionType(ValneviaSpiroVersionType spiroVersion)
        {
            // Goes through the SpiroVersionType getter, so the first call may resolve the edition
            // and rewrite settings.
            return SpiroVersionType == spiroVersion;
        }

        private static bool IsFeatureEnabled(ValneviaSpiroFeature version)
        {
            return _enabledFeatures.Contains(version);
        }

        private static bool IsFeatureAvailable(ValneviaSpiroFeature version)
        {
            return _availableFeatures.Contains(version);
        }

        private static bool PlatinumOptionMustBeDisabled()
        {
            // The option is disabled for the same provider that GetCurrentPrintoutLogo gives a
            // logo.
            return GetCurrentSpecificProvider() == ProtocolSpecificProvider.Norav;
        }

        private static ProtocolSpecificProvider GetCurrentSpecificProvider()
        {
            return SettingService.GetSingle<ProtocolSpecificProvider>(SettingKey.Specific_Provider_Set);
        }

        private static ReportManufacturerLogo GetCurrentPrintoutLogo()
        {
            // Any other provider gets no logo.
            if (GetCurrentSpecificProvider() != ProtocolSpecificProvider.Norav)
                return null;

            // The stream stays open because a GDI+ Bitmap needs its source stream for the bitmap's
            // lifetime.
            var ms = new MemoryStream(Resources.LanriviaPrintoutLogo);
            var lanriviaLogo = new ReportManufacturerLogo
            {
                Image      = new Bitmap(ms),
                Width      = 2.3,
                Height     = 1
            };

            return lanriviaLogo;
        }

        #endregion Private methods
    }
}
