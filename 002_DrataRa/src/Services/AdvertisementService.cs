/*
 * Shows advertisement dialogs modally and decides when a platinum user should see one. Two static
 * fields hold shared state. advControl is non-null only while a dialog opened by ShowAdvertisement
 * is open, and a second request in that window is skipped. The promotional flag records that an
 * HTML ad was requested. PlatinumUserShouldBeAdvertised reads the last-shown date stored under the
 * startup or on-close setting key, and ShowActionPopup writes that date after showing. When the
 * user asks for it in the dialog, the platinum activation window opens afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DrataRa.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Properties;
using DrataRa.Views;
using SyviVia.Enums;


namespace DrataRa.Services
{
    public class AdvertisementService
    {
        #region Fields

        /// <summary>
        /// This class only ever sets it to true, in ShowAdvertisement, for HTML ads.
        /// </summary>
        public static bool FreeUserAlreadyAvertisedWithPromotional;
        /// <summary>
        /// Serves as a re-entrancy guard: it is cleared right after ShowDialog returns.
        /// </summary>
        private static AdvertisementControl advControl;

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the user's platinum choice, or false when a dialog is already open. The last
        /// constructor argument is true only for WithFile, which tells the control to treat
        /// htmlOrPath as a file.
        /// </summary>
        private static bool ShowAdvertisement(AdvertisementUserType advertisementUserType, int seconds = -1, string htmlOrPath = null, AdvertisementType advertisementType = AdvertisementType.WithFile)
        {
            bool wantsToShowPlatinumWindow = false;

            // The flag is set before the guard, so it becomes true even if the dialog is then
            // skipped.
            if (advertisementType == AdvertisementType.WithHtml)
            {
                FreeUserAlreadyAvertisedWithPromotional = true;
            }
            if (advControl == null)
            {
                advControl = new AdvertisementControl(advertisementUserType, seconds, htmlOrPath, advertisementType == AdvertisementType.WithFile);
                // ShowDialog blocks until the dialog closes, so the property read next holds the
                // user's final choice.
                advControl.ShowDialog();
                wantsToShowPlatinumWindow = advControl.WantsToShowPlatinumWindow;
                advControl = null;
            }

            return wantsToShowPlatinumWindow;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Platinum installs get false and no dialog. Everyone else sees the HTML for 10 seconds as
        /// a Free user.
        /// </summary>
        internal static bool ShowPromotionalPopup(string html)
        {
            if (VersionUtility.IsPlatinumVersion)
                return false;

            var wantsToShowPlatinumWindow = ShowAdvertisement(AdvertisementUserType.Free, seconds: 10, htmlOrPath: html, advertisementType: AdvertisementType.WithHtml);

            if (wantsToShowPlatinumWindow)
                VersionUtility.ShowPlatinumActivationWindow();

            return wantsToShowPlatinumWindow;
        }

        /// <summary>
        /// Unlike ShowAdvertisement, this does not check advControl and simply overwrites it for
        /// the duration of the dialog.
        /// </summary>
        internal static void ShowPopupToBuyPlatinum()
        {
            if (VersionUtility.IsPlatinumOptionDisabled)
            {
                ValneviaMessageBox.Instance.ShowInfoMessage(AppResources4.FeatureNotAvailableCurrentSoftwareVersion);

                return;
            }

            advControl = new AdvertisementControl();
            advControl.ShowDialog();
            advControl = null;
        }

        internal static bool ShowActionPopup(AdvertisementUserType advertisementUserType, bool atStartUp)
        {
            // Platinum users get 10 seconds. Any other user type gets null, which the ?? on the
            // next line turns into 0.
            int? seconds = (advertisementUserType == AdvertisementUserType.Platinum) ? 10 : (int?)null;
            var wantsToShowPlatinumWindow = ShowAdvertisement(advertisementUserType, seconds ?? 0, advertisementType: AdvertisementType.WithFile);
            // The date is stored whether or not the user asked for the platinum window.
            SettingService.UpdateSettingAsync(atStartUp ? SettingKey.LastAdvertisementDateStartup : SettingKey.LastAdvertisementDateOnClose, true, DateTime.Now);

            if (wantsToShowPlatinumWindow)
                VersionUtility.ShowPlatinumActivationWindow();

            return wantsToShowPlatinumWindow;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Example: DaysLeft 15 at startup with a recorded startup date of yesterday gives true,
        /// while 14 gives false. Contains compares doubles exactly, so 15.5 never matches.
        /// </summary>
        public static bool PlatinumUserShouldBeAdvertised(bool atStartUp)
        {
            double daysLeft = VersionUtility.DaysLeft;
            var remainingDaysToBeAdvertised = new List<double> { 30, 22, 15, 8, 1 };

            if (!remainingDaysToBeAdvertised.Contains(daysLeft))
                return false; // Only advertises if it has 30, 22, 15, 8 or 1 days left

            SettingKey settingKey = atStartUp ? SettingKey.LastAdvertisementDateStartup : SettingKey.LastAdvertisementDateOnClose;
            // A setting still at its default value means no date has been recorded for this
            // moment.
            if (GlobalSettingService.Instance.IsSettingDefaultValue(settingKey))
                return true; // Hasn't been shown this day yet

            DateTime shownDate = GlobalSettingService.Instance.GetDateTimeSetting(settingKey, false);

            // Only the calendar dates are compared, so an earlier showing today at any hour blocks
            // another one.
            return shownDate.Date < DateTime.Now.Date; // Only advertises if the 'settingKey' property says it wasn't advertised today yet
        }

        #endregion
    }
}
