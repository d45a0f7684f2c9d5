/*
 * Runs the desktop application's startup and shutdown checks, each as a separate static step that
 * the caller runs in its own order. The login steps take one of two paths. The local path handles
 * user agreement, activation and registration. The net-edition path handles database creation,
 * migration, the stored software version and the credentials window. Later steps can send
 * analytics and pending errors, ask for surveys, feedback or legacy database imports, load remote
 * customization, and download or install updates. The steps share no state of their own except the
 * UpdatesDownloadingInProgress flag. Everything else passes through the settings service, the web
 * API service singleton, files under the application folders, and popups shown on the WPF
 * dispatcher.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Microsoft.EntityFrameworkCore;
using SyviVia;
using SyviVia.Enums;
using BradeRio;
using SeltaVel;
using IxvaNia.V1;
using IxvaNia.V3;
using IxvaNia.V4;
using IxvaNia.V5;
using ValneviaUtilities;
using Newtonsoft.Json;
using DrataRa.Enums;
using DrataRa.Helpers;
using DrataRa.Helpers.GlobalVariables;
using DrataRa.Helpers.Services;
using DrataRa.Model.Services;
using DrataRa.Models.Startup;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.Activation;
using DrataRa.Services.Customization;
using DrataRa.Services.Proxy;
using DrataRa.ViewModels;
using DrataRa.ViewModels.Activation;
using DrataRa.ViewModels.Login;
using DrataRa.Views;
using DrataRa.Views.Feedback;
using DrataRa.Views.Import;
using DrataRa.Views.UserAgreement;
using DrataRa.Views.UserManagement;

namespace DrataRa.Helper.Utilities
{
    /// <summary>
    /// Class which handles the software startup
    /// </summary>
    internal static class StartupCheckUtility
    {
        /// <summary>
        /// Gets a value indicating whether updates downloading is in progress or not
        /// </summary>
        public static bool UpdatesDownloadingInProgress { get; internal set; }

        /// <summary>
        /// Initializes the proxy server of webApi
        /// </summary>
        public static Task<bool> InitializeProxyServerAsync()
        {
            // The stored proxy JSON is deserialized only when the setting is non-empty; an empty
            // or missing value gives a null configuration, which leads to the no-proxy branch
            // below.
            ProxyConfiguration proxySettings = !string.IsNullOrEmpty(SettingService.GetString(SettingKey.Proxy_Settings)) ? JsonConvert.DeserializeObject<ProxyConfiguration>(SettingService.GetString(SettingKey.Proxy_Settings)) : null;

            // A proxy is built only when both a host and a port are present; a host without a
            // port, or a port without a host, falls through to the else branch.
            if (proxySettings is { Host: not null } && proxySettings.Port is not null)
            {
                WebProxy newProxy = new WebProxy(proxySettings.Host, proxySettings.Port.Value);

                // Credentials are attached to the proxy only when both the user name and the
                // password are set, so a half-filled pair leaves the proxy anonymous.
                if (proxySettings.UserName is not null && proxySettings.Password is not null)
                {
                    newProxy.Credentials = new NetworkCredential(proxySettings.UserName, proxySettings.Password);
                }

                // The handler carries the proxy and also its own NetworkCredential built from the
                // same user name and password values.
                HttpClientHandler newClientHandler = new HttpClientHandler
                {
                    Proxy = newProxy, Credentials = new NetworkCredential(proxySettings.UserName, proxySettings.Password)
                };

                DrataRaWebApiService.Instance.SetHttpClientProxy(newClientHandler);
            }
            else
            {
                // Null is passed when no usable host and port are stored, so the web API client is
                // set without a proxy handler.
                DrataRaWebApiService.Instance.SetHttpClientProxy(null);
            }

            // The work is synchronous, so an already completed task that always holds true is
            // returned.
            return Task.FromResult(true);
        }

        /// <summary>
        /// The method used to manage the software registration check
        /// </summary>
        public static async Task ConnectedSinceThirtyDaysAsync()
        {
            // Offline builds never contact the server, so the thirty-day connection rule does not
            // apply to them.
            if (VersionUtility.IsOfflineVersion())
            {
                return;
            }
            
            // A successful health check means the server is reachable now, so the last-connection
            // date is not examined.
            if (await DrataRaWebApiService.Instance.GetHealthCheckAsync())
            {
                return;
            }

            // check if the user arrived at limit of 30 days: show a popup
            if (VersionUtility.IsPlatinumVersion || VersionUtility.IsNetVersion)
            {
                // A last-connection setting still at its default means no connection was ever
                // recorded, so no popup is shown in that case.
                if (!SettingService.HasDefaultValue(SettingKey.MyValneviaLastConnection))
                {
                    var lastRegistration = SettingService.GetDateTime(SettingKey.MyValneviaLastConnection, false);
                    // TotalDays is fractional. A last connection 30.5 days ago gives 30.5, which
                    // is greater than 30 and shows the popup; exactly 30.0 days does not.
                    var days = (DateTime.Now - lastRegistration).TotalDays;
                    if (days > 30)
                    {
                        ValneviaLogger.WriteDebugLog("User not connected to internet since 30 days !!!!!");
                        PopupUtility.ShowNewPopup(new ExpiredLicencePopup(), PopupType.GENERAL_POPUP);
                    }
                }
            }
        }
        
        /// <summary>
        /// Does the login page checks for local version.
        /// </summary>
        /// <returns>True when the user may go on, false when the software closes.</returns>
        public static async Task<bool> DoLoginPageChecksForLocalVersionAsync()
        {
            // SERIAL
            // if the user opens the software for the first time, a popup must be shown for user agreement(GDL)
            if (SettingService.HasDefaultValue(SettingKey.App_First_Opening_Date))
            {
                // The agreement window is modal and owned by the main window, so startup blocks
                // here until the user answers.
                UserAgreementWindow currentWindow = new UserAgreementWindow { Owner = Application.Current.MainWindow };

                bool? result = currentWindow.ShowDialog();
                // Both false and null (the window closed without a result) count as refusal, and
                // refusal shuts the application down.
                if (result is not true)
                {
                    await CloseTheSoftwareAsync();
                    return false;
                }

                // The license config records the agreement as accepted and stores whether the user
                // chose to join the improvement program. Several later steps read that choice back
                // from the same file.
                var licenseConfigFile = new ValneviaSpiroProLicenseConfigFile
                                            {
                                                ParticipatesToImprovementProgram = currentWindow.ProgramParticipationAccepted, UserAgreementAccepted = true
                                            };

                // The config file's folder may not exist on a first run, so it is created before
                // the file is written.
                string configPath = Path.GetDirectoryName(ValneviaFilePaths.LicenseConfigFilePath);

                if (!Directory.Exists(configPath))
                {
                    Directory.CreateDirectory(configPath);
                }

                await licenseConfigFile.WriteFileToDefaultPathAsync();

                // update setting fist startup
                _ = SettingService.UpdateSettingAsyncTask(SettingKey.App_First_Opening_Date, true, DateTime.Now);

                // if not startup windows will not appear
                await LoginWindowsManager.FirstStartUp();

                // The || short-circuits: the activation forms appear only when activation from the
                // configuration file returns false. They are shown through the dispatcher, and
                // either success lets the user continue.
                if (await ProgramActivationService.Instance.ActivateWithConfigurationFile() || Application.Current.Dispatcher.Invoke(() => ActivationManager.ShowActivationForms(true, UserLoginType.First_User)))
                {
                    return true;
                }
            }
            else
            {
                // On later runs a valid registration is required first, then a successful login.
                // Failing either one falls through to the shutdown below.
                if (await CheckRegistrationAsync())
                {
                    if (LoginWindowsManager.ManageUserLogin())
                    {
                        return true;
                    }
                }
            }

            // SERIAL
            await CloseTheSoftwareAsync();
            // Reached after a failed first-run activation or a failed registration or login check;
            // the application has already been told to shut down.
            return false;
        }

        /// <summary>
        /// Does the login page checks for net version.
        /// </summary>
        /// <returns>Asynchronous Task.</returns>
        public static async Task<bool> DoLoginPageChecksForNetVersionAsync()
        {
            // A failing query against the patients table is taken to mean the database schema does
            // not exist yet, which marks a first install.
            bool tablesAreAlreadyCreated = AreTablesAlreadyCreated();
            var firstInstall = !tablesAreAlreadyCreated;

            if (tablesAreAlreadyCreated)
            {
                try
                {
                    // With tables present, a first-opening date still at its default also counts
                    // as a first install. If the settings read throws, the safe choice is to treat
                    // the run as a first install.
                    firstInstall = SettingService.HasDefaultValue(SettingKey.App_First_Opening_Date);
                }
                catch
                {
                    firstInstall = true;
                }
            }

            if (firstInstall)
            {
                // Passing the table state picks the migration mode: apply only pending migrations
                // on an existing schema, or migrate unconditionally on an empty one.
                await FirstStartupMigrationCheckAsync(tablesAreAlreadyCreated);

                var currentWindow = new SuperAdminPasswordWindow();

                // Only a confirmed super-admin password window lets setup continue; a cancel or
                // close shuts the application down.
                bool? result = currentWindow.ShowDialog();
                if (result is not true)
                {
                    await CloseTheSoftwareAsync();
                    return false;
                }

                VersionUtility.SetAsNetVersion();

                // Both setting updates are discarded rather than awaited, so this method returns
                // true without waiting for them to be written.
                _ = SettingService.UpdateSettingAsyncTask(SettingKey.App_First_Opening_Date, true, DateTime.Now);
                // Storing the local version as the remote version makes the next start find equal
                // versions, so it goes straight to the credentials window.
                _ = SettingService.UpdateSettingAsyncTask(SettingKey.RemoteNetEditionSoftwareVersion, true, GetLocalSwVersion());
                return true;
            }

            // Existing installations always get pending migrations applied, then the language
            // setup, and only then the version comparison.
            await FirstStartupMigrationCheckAsync(true);
            SetLanguageAndCultureConfiguration();
            // A false result here means the database reports a newer version than this client, and
            // the software closes without asking for credentials.
            if (await CheckForRemoteValneviaSpiroVersionAsync())
            {
                var credentialsWindow = new ValneviaSpiroNetUserCredentialsWindow();
                if (credentialsWindow.ShowDialog() is true)
                {
                    return true;
                }
            }

            await CloseTheSoftwareAsync();
            return false;
        }

        /// <summary>
        /// The method used to close the software.
        /// </summary>
        /// <returns>Asynchronous task.</returns>
        public static async Task CloseTheSoftwareAsync()
        {
            // The asynchronous closing notification is awaited first, then the synchronous one
            // runs, and only after both does the WPF application shut down.
            await ApplicationNotificationCenter.ApplicationClosingAsync();
            ApplicationNotificationCenter.ApplicationClosing();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// The method used to verify the culture.
        /// </summary>
        public static void CultureCheck()
        {
            try
            {
                // Builds a culture from the chosen language name; an invalid or missing name
                // throws and is only logged below, leaving the current UI culture in place.
                CultureInfo newCulture = new CultureInfo(CultureConfiguration.CurrentChosenLanguage.Name);

                // The comparison uses the culture names, so the UI culture is changed only when it
                // really differs.
                if (newCulture.ToString() != CultureInfo.CurrentUICulture.ToString())
                {
                    CultureConfiguration.ChangeUICulture(newCulture);
                }
            }
            catch (Exception ex)
            {
                ValneviaLogger.WriteDebugLog("CULTURE Exception raise up: " + ex.Message);
            }
        }

        /// <summary>
        /// Checks all version on Setting table
        /// </summary>
        /// <returns>A bool value</returns>
        public static bool CheckVersionsCompliance()
        {
            // Delegates directly to VersionUtility; the result is whatever that check reports.
            return VersionUtility.CheckVersionsCompliance();
        }

        /// <summary>
        /// Sends the analytics to the webapi.
        /// </summary>
        public static async Task DoSendingCheckAsync()
        {
            // The web API service is initialized before analytics are sent, so the send uses a
            // configured client.
            await DrataRaWebApiService.Instance.Initialize();
            await SendAnalyticsAsync();
        }

        /// <summary>
        /// Asks to User for the instant survey with version 3 survey
        /// </summary>
        /// <returns>Asynchronous task</returns>
        public static async Task AskForInstantSurveyAsync()
        {
            // check instant survey settings
            if (!SettingService.GetBoolean(SettingKey.Participate_To_Surveys, false))
            {
                // Surveys are opt-in; the setting defaults to false.
                return;
            }

            // at first launch i cannot ask for survey
            if (SettingService.HasDefaultValue(SettingKey.App_First_Opening_Date))
            {
                // A first-opening date still at its default means this is the very first launch,
                // so no survey is asked.
                return;
            }

            // check automatic feedback counter
            if (SettingService.GetSingleInteger(SettingKey.FeedbackNumberOfAutomaticRequests, false) < 3)
            {
                // At least three automatic feedback requests must already have happened before a
                // survey is offered.
                return;
            }

            // check days since first startup
            var firstStartupDate = SettingService.GetDateTime(SettingKey.App_First_Opening_Date, false);
            // Only calendar dates are compared. Installed 14 days ago gives 14 days, which is
            // under 15, so it returns; from day 15 onward the check passes.
            if (DateTime.Now.Date - firstStartupDate.Date < new TimeSpan(15, 0, 0, 0))
            {
                return;
            }

            // check last time survey showed
            bool isSurveyDue = SettingService.HasDefaultValue(SettingKey.LastSurveyDate);
            // A survey that has never been shown is due at once. Otherwise more than 21 whole days
            // must have passed: 22 days is due, while exactly 21 is not.
            if (!isSurveyDue)
            {
                var lastSurveyDate = SettingService.GetDateTime(SettingKey.LastSurveyDate, false);
                isSurveyDue = DateTime.Now.Date - lastSurveyDate.Date > new TimeSpan(21, 0, 0, 0);
            }

            if (isSurveyDue)
            {
                // InvokeAsync with an async lambda completes the outer await once the lambda hands
                // back its task, so the popup wait below may still be running after this method
                // returns.
                await Application.Current.Dispatcher.InvokeAsync(async () =>
                {
                    // get instant survey from appi
                    InstantSurveyGetResponseV3 survey = await DrataRaWebApiService.Instance.AskForInstantSurvey();

                    // The survey id and date are saved only when the server returns an available
                    // survey with at least one question, so an empty survey does not reset the
                    // 21-day interval.
                    if (survey.IsAvailable && survey.Questions.Any())
                    {
                        // save instant survey id in settings table
                        SettingService.UpdateSetting(SettingKey.LastSurveyId, true, survey.SurveyId);

                        // save last survey shown date
                        SettingService.UpdateSetting(SettingKey.LastSurveyDate, true, DateTime.Now);

                        // Polls once a second until no popup is open, so the survey does not
                        // appear on top of another popup.
                        while (PopupUtility.IsPopupOpened())
                        {
                            await Task.Delay(1000);
                        }

                        // start manager
                        _ = new InstantSurveyManagerViewModel(survey);
                    }
                });
            }
        }

        /// <summary>
        /// Asks to User for the feedback if he was a participants of GDL.
        /// </summary>
        /// <returns>Asynchronous task</returns>
        public static async Task AskForFeedbackAsync()
        {
            await Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                // Automatic feedback is asked only from users who joined the improvement program
                // in the license config file.
                if (ValneviaSpiroProLicenseConfigFile.GetFileFromDefaultPath(true).ParticipatesToImprovementProgram)
                {
                    bool showFeedbackThreeDayAfterFirstStartup;

                    if (SettingService.HasDefaultValue(SettingKey.App_First_Opening_Date))
                    {
                        // the first startup did not happen yet
                        var userCreationDate = UserService.Instance.User?.CreationDate;
                        // With no first-opening date, the current user's creation date is used
                        // instead. That requires a logged-in user whose creation date is set;
                        // otherwise the Value access throws.
                        showFeedbackThreeDayAfterFirstStartup = (DateTime.Now - userCreationDate!.Value).TotalDays > 3d;
                    }
                    else
                    {
                        var firstStartup = SettingService.GetDateTime(SettingKey.App_First_Opening_Date, false);
                        // After a real first startup, the threshold is more than six days since
                        // that date. For example, 6.5 days passes and 6.0 does not.
                        showFeedbackThreeDayAfterFirstStartup = (DateTime.Now - firstStartup).TotalDays > 6d;
                    }

                    // The request count must stay below the configured maximum of automatic
                    // feedback requests, and the popup waits until no other popup is open.
                    if (showFeedbackThreeDayAfterFirstStartup && SettingService.GetSingleInteger(SettingKey.FeedbackNumberOfAutomaticRequests, false) < MiscellaneousVariables.AutomaticFeedbackRequests)
                    {
                        while (PopupUtility.IsPopupOpened())
                        {
                            await Task.Delay(1000);
                        }

                        PopupUtility.ShowNewPopup(new FeedbackUserControl(), PopupType.FEEDBACK_POPUP);
                    }
                }
            });
        }

        /// <summary>
        /// Task for API version >= v3. Communicates active user and receive message text from VALNEVIA WebServer.
        /// </summary>
        /// <returns>Asynchronous task.</returns>
        public static async Task CommunicateActiveUserAsync()
        {
            // The web API call is started through the UI dispatcher.
            await Application.Current.Dispatcher.InvokeAsync(async () => await DrataRaWebApiService.Instance.CommunicateActiveUserToWebServer());
        }

        /// <summary>
        /// Task for API version >= 5.0.0. Loads a remote customization file.
        /// </summary>
        /// <returns>Asynchronous task.</returns>
        public static async Task LoadRemoteConfigurationAsync()
        {
            await Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                // Remote customization, advertisement and DDS data are fetched only when the
                // server answers the health check. Hiding inactive items at the end runs either
                // way.
                if (await DrataRaWebApiService.Instance.GetHealthCheckAsync())
                {
                    // Customization 
                    // get custom file from WEBAPI
                    ConfigurationResponse response = await DrataRaWebApiService.Instance.GetConfigurationAsync();

                    // If custom file was found on webApi create the file with the customization and move it to ValneviaSpiroPro general folder
                    if (response?.CustomConfiguration != null)
                    {
                        // The customization arrives as base64 content, and the customization
                        // service turns it into a local file.
                        await CustomizationService.Instance.CreateFileFromContentBase64(response.CustomConfiguration);
                    }

                    // Advertisement
                    if (response != null)
                    {
                        // Only the first advertisement is used. It is base64-decoded as UTF-8 and
                        // written to a fixed advertisement.html, replacing any earlier copy.
                        if (response.Advertisements?.Count > 0)
                        {
                            Advertisement adv = response.Advertisements.First();
                            try
                            {
                                byte[] jsonAsByteArray = Convert.FromBase64String(adv.Content);
                                string json = System.Text.Encoding.UTF8.GetString(jsonAsByteArray);
                                string filePath = Path.Combine(ValneviaFilePaths.ValneviaSpiroAdvertisementsDirectory, "advertisement.html");
                                await File.WriteAllTextAsync(filePath, json);
                            }
                            catch (Exception e)
                            {
                                // Bad base64 or a failed write is logged with the advertisement
                                // key and does not stop the DDS step.
                                ValneviaLogger.WriteErrorLog("Cannot decode the advertisement " + adv.Key + " from base64 " + e.Message);
                            }
                        }
                    }

                    // DDS
                    // get dds configurations from webApi
                    ConfigurationDDSResponse ddsResponse = await DrataRaWebApiService.Instance.GetDDSConfigurationAsync();

                    // If custom file was found on webApi create the file with the customization and move it to ValneviaSpiroPro general folder
                    if (ddsResponse?.Configurations != null)
                    {
                        // save configuration in json file
                        DDSConfigurationsList.SaveToFile(ddsResponse.Configurations);
                    }
                }

                // Export inactive controls
                await CustomizationService.Instance.SetItemsToHide();
            });
        }

        /// <summary>
        /// The method used to ask for import from a WSP production database
        /// </summary>
        public static async Task CheckLegacyWspDatabaseImportAsync()
        {
            // The import question needs both the ask-for-import setting and the legacy program
            // being installed.
            if (GlobalSettingService.Instance.GetBooleanSetting(SettingKey.Ask_For_WinspiroPro_Legacy_Database_Import, false) && InstalledProgramUtility.IsInstalled("winspiroPRO"))
            {
                await AsyncUtility.DoOnMainThread(async () =>
                                                  {
                                                      // wait for user login form to be closed
                                                      while (PopupUtility.IsPopupOpened())
                                                      {
                                                          // Waits in 500 ms steps until the login popup and
                                                          // any other popup are closed, so the import question
                                                          // is not hidden behind them.
                                                          await Task.Delay(500);
                                                      }

                                                      PopupUtility.ShowNewPopup(new ImportWSPDatabaseQuestionUserControl(), PopupType.IMPORTDATABASE_POPUP);
                                                  });
            }
        }

        /// <summary>
        /// The method used to ask for import from a ValneviaSpiro1x production database
        /// </summary>
        public static async Task CheckValneviaSpiroDatabaseImportAsync()
        {
            // Three conditions must all hold: the ask setting is on, a 1.x version between 1.0.0
            // and 1.99.0 is installed, and its database file exists on disk.
            if (GlobalSettingService.Instance.GetBooleanSetting(SettingKey.Ask_For_MIRSPIRO_1x_Database_Import, false) && InstalledProgramUtility.IsValneviaSpiroVersionInstalled("1.0.0", "1.99.0") && File.Exists(ValneviaFilePaths.ValneviaSpiro1xDatabaseFilePath))
            {
                await AsyncUtility.DoOnMainThread(async () =>
                                                  {
                                                      // wait for user login form to be closed
                                                      while (PopupUtility.IsPopupOpened())
                                                      {
                                                          await Task.Delay(500);
                                                      }

                                                      // The popup receives the 1.x database path, so it
                                                      // imports from that exact file.
                                                      PopupUtility.ShowNewPopup(new ImportValneviaSpiro1xDatabaseUserControl(true, ValneviaFilePaths.ValneviaSpiro1xDatabaseFilePath), PopupType.GENERAL_POPUP);
                                                  });
            }
        }

        /// <summary>
        /// Imports a bundled demo patient archive once, if the archive file is present in the main
        /// app data folder. Afterwards the archive is deleted so the import is never attempted
        /// again.
        /// </summary>
        public static async Task AddMartiniPatientAsync()
        {
            var filePath = Path.Combine(ValneviaFilePaths.ValneviaSpiroMainAppDataFolder, "BianchiMarcoDemoPatient.wsp");
            if (!File.Exists(filePath))
            {
                return;
            }

            // The resolved context is disposed in the finally block, including when the import
            // throws.
            ValneviaDbContext? dbContext = DrataRaDependencyInjector.Instance.Resolve<ValneviaDbContext>();
            try
            {
                // The match trims and upper-cases both names and also checks the birth year, so
                // stray spaces and letter case in stored names still match.
                var demoPatient = await dbContext.Patients.FirstOrDefaultAsync(i => i.LastName.Trim().ToUpper() == "BIANCHI" && i.FirstName.Trim().ToUpper() == "MARCO" && i.DateOfBirth.Year == 1975);
                if (demoPatient == null)
                {
                    // The dialog result is built in code instead of coming from a file picker,
                    // pointing the legacy import at the bundled archive.
                    FileDialogResult backFileResult = new FileDialogResult(filePath, ValneviaFilePaths.ValneviaSpiroMainAppDataFolder, "BackupBianchiMarco080224_171055.wsp", ".wsp")
                                                          {
                                                          };
                    // Marking the import as not a startup import lets it run as an ordinary
                    // archive import.
                    LegacyWinSpiroProArchiveImportViewModel importModel = new LegacyWinSpiroProArchiveImportViewModel { ImportFileChoiceResult = backFileResult, IsValneviaStartupImport = false };

                    await importModel.StartOperation(false);
                }

                // The archive is deleted whether the patient already existed or was just imported.
                // If the import throws, this line is skipped and the file remains for the next
                // start.
                File.Delete(filePath);
            }
            finally
            {
                if (dbContext != null)
                {
                    await dbContext.DisposeAsync();
                }
            }
        }

        /// <summary>
        /// The method used to check if the Valnevia drivers are installed
        /// </summary>
        public static void CheckIfDriversAreCorrectlyInstalled()
        {
            // Only the yes-or-no result matters here; the out value is discarded.
            if (!InstalledProgramUtility.AreValneviaDriversInstalled(out _))
            {
                // The install-drivers question is shown through the main-thread helper.
                AsyncUtility.DoOnMainThread(() => { PopupUtility.ShowNewPopup(new InstallDriversQuestionUserControl(), PopupType.GENERAL_POPUP); });
            }
        }

        /// <summary>
        /// Checks for new updates available using the webapi and download the installation if available
        /// </summary>
        /// <returns>An asynchronous task</returns>
        public static async Task CheckNewValneviaSpiroUpdatesAsync()
        {
            // The final setup file and the temporary download file share the download folder.
            string filePath = Path.Combine(MiscellaneousVariables.GetVALNEVIADownloadPath(), MiscellaneousVariables.SetupFileName);
            var downloadTemporaryFilePath = Path.Combine(MiscellaneousVariables.GetVALNEVIADownloadPath(), MiscellaneousVariables.TempSetupFileName);
            // A leftover temporary file from an interrupted download is removed first, even when
            // the update search is turned off.
            TryToDeleteSelectedFile(downloadTemporaryFilePath);

            // notify
            if (!SettingService.GetBoolean(SettingKey.Search_for_Update_at_Startup, false))
            {
                return;
            }

            // Returns the version of a newer setup file already on disk, or an empty string. If a
            // newer file is found, it also raises the update-downloaded event.
            var downloadedFileVersion = NotifyUpdatesReadyToInstallOnDisk(filePath);
            VersionResponse? versionResponse = await DrataRaWebApiService.Instance.GetVersionByStartup();
            if (versionResponse != null && versionResponse.IsDownloadAvailable)
            {
                ValneviaLogger.WriteErrorLog("----------------------------------");
                ValneviaLogger.WriteErrorLog("----VALNEVIA SPIRO VERSION CHECK-------");

                // check : downloaded version, version from web service, file size
                if (downloadedFileVersion.Equals(versionResponse.LatestVersion))
                {
                    return;
                }

                bool downloadUpdatesAutomatically = SettingService.GetBoolean(SettingKey.Automatic_Download_Available_Updates, false);
                if (!VersionUtility.IsUpdateNeeded(versionResponse.LatestVersion))
                {
                    // no need to update
                    return;
                }

                // Without automatic download, only critical updates go on to the steps below.
                if (!downloadUpdatesAutomatically && !versionResponse.IsCritical)
                {
                    return;
                }

                ValneviaLogger.WriteErrorLog("---- UPDATES NEEDED -----");

                // When install-after-closing is off, the user is only notified. A download happens
                // only when that setting is on.
                if (!SettingService.GetBoolean(SettingKey.Automatic_Install_Updates_after_App_Closing, false))
                {
                    // manual update(only notify)
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.NotifyUserForAvailableUpdates);
                    return;
                }

                ValneviaLogger.WriteErrorLog("---- DOWNLOADING NEEDED -----");

                filePath = Path.Combine(MiscellaneousVariables.GetVALNEVIADownloadPath(), MiscellaneousVariables.SetupFileName);
                // Path.GetPathRoot gives a value such as "C:\\", which matches DriveInfo.Name for
                // the same drive. Free space must be strictly greater than the reported file size.
                var drive = Path.GetPathRoot(filePath);
                bool enoughDiskSpace = false;
                foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
                {
                    if (driveInfo.Name == drive && driveInfo.TotalFreeSpace > versionResponse.FileSize)
                    {
                        enoughDiskSpace = true;
                    }
                }

                // The flag is set before either branch, and each branch resets it: the finally
                // block after a download, or the else branch when disk space is short.
                UpdatesDownloadingInProgress = true;

                if (enoughDiskSpace)
                {
                    ValneviaLogger.WriteErrorLog("----DISK SPACE ENOUGH, OK! Launching the task...");
                }

                if (enoughDiskSpace)
                {
                    try
                    {
                        // The file is downloaded to the temporary path and ends at the setup path.
                        // A false result raises the no-file event instead of the downloaded event.
                        bool fileWasDownloaded = await DrataRaWebApiService.Instance.DownloadInstallationFile(filePath, downloadTemporaryFilePath);
                        if (fileWasDownloaded)
                        {
                            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.UpdateVersionDownloaded);
                        }
                        else
                        {
                            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.NoFileDownloadCompleted);
                        }
                    }
                    catch (Exception e)
                    {
                        // Download exceptions are logged and not rethrown, so startup goes on, and
                        // the finally block still clears the flag.
                        ValneviaLogger.WriteErrorLog(" *************  EXCEPTION RAISED  **********************");
                        ValneviaLogger.WriteErrorLog(" *************                    **********************");
                        ValneviaLogger.WriteErrorLog(e.Message);
                        ValneviaLogger.WriteErrorLog(" *************                    **********************");
                        ValneviaLogger.WriteErrorLog(" *************                    **********************");
                        ValneviaLogger.WriteErrorLog(" *******************************************************");
                    }
                    finally
                    {
                        UpdatesDownloadingInProgress = false;
                    }
                }
                else
                {
                    UpdatesDownloadingInProgress = false;
                    // Too little free space raises its own event so the user can be told why no
                    // download began.
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.NotEnoughMemorySpace);
                }
            }

            // A null response from the server is logged after the update logic, which the null
            // check above skipped.
            if (versionResponse == null)
            {
                ValneviaLogger.WriteErrorLog("StartupControlUtility - CheckNewValneviaSpiroUpdatesAsync: _versionResponse is null!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            }
        }

        /// <summary>
        /// Installs the downloaded updates.
        /// </summary>
        public static void InstallDownloadedUpdates()
        {
            string downloadFilePath = Path.Combine(MiscellaneousVariables.GetVALNEVIADownloadPath(), MiscellaneousVariables.SetupFileName);
            if (File.Exists(downloadFilePath))
            {
                // The user confirms first. The close and install are then queued on the
                // dispatcher, so this method returns before the application starts shutting down.
                if (ValneviaMessageBox.Instance.AskForConfirmationDialog(AppResources2.InstallDownloadedUpdatesDoYouWantToContinue, null, null))
                {
                    Application.Current.Dispatcher.BeginInvoke(async () => await CloseAndInstallUpdatesAsync(downloadFilePath));
                }
            }
            else
            {
                // Without a downloaded setup file, an error message is shown instead of the
                // confirmation.
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources2.UpdateFileNotExistInDefaultDirectory, null);
            }
        }

        /// <summary>
        /// Installs updates on closing app if the setting RunSetupOnClosingApplication is set and installation file exists
        /// </summary>
        public static void InstallUpdatesOnClosingApp()
        {
            // Runs the downloaded setup at close only when automatic install is enabled and the
            // file exists.
            string fileName = Path.Combine(MiscellaneousVariables.GetVALNEVIADownloadPath(), MiscellaneousVariables.SetupFileName);

            // check settings
            if (!SettingService.GetBoolean(SettingKey.Automatic_Install_Updates_after_App_Closing, false))
            {
                return;
            }

            if (!File.Exists(fileName))
            {
                return;
            }

            // check file version
            string fileVersion = FileVersionInfo.GetVersionInfo(fileName).ProductVersion;

            // A file with no product version, or one that is not newer than the running software,
            // is deleted instead of run.
            if (!string.IsNullOrEmpty(fileVersion))
            {
                if (VersionUtility.IsUpdateNeeded(fileVersion))
                {
                    Process.Start(fileName);
                }
                else
                {
                    TryToDeleteSelectedFile(fileName);
                }
            }
            else
            {
                TryToDeleteSelectedFile(fileName);
            }
        }

        /// <summary>
        /// Removes the temporary files such as last epxport of database
        /// </summary>
        public static void RemoveTempFiles()
        {
            // Only the last database export file is removed; a failure is logged by the helper.
            TryToDeleteSelectedFile(ValneviaFilePaths.ValneviaSpiroExportDatabaseFilePath);
        }

        /// <summary>
        /// Launches the check for updates view
        /// </summary>
        public static void LaunchCheckForUpdatesView()
        {
            // Shown as a centered popup window.
            PopupUtility.ShowNewPopup(new CheckUpdateUserControl(), PopupType.CENTER_WINDOW);
        }

        /// <summary>
        /// Checks if an installation file is downloaded and ready to be installed on disk
        /// </summary>
        /// <param name="fileName">The filename of the installation file</param>
        public static string NotifyUpdatesReadyToInstallOnDisk(string fileName)
        {
            // An empty string is returned for a missing file, a file without a product version, or
            // a file that is not newer. A file that is not newer is also deleted.
            if (!File.Exists(fileName))
            {
                return string.Empty;
            }

            // check file version
            string fileVersion = FileVersionInfo.GetVersionInfo(fileName).ProductVersion;

            if (string.IsNullOrEmpty(fileVersion))
            {
                return string.Empty;
            }

            if (VersionUtility.IsUpdateNeeded(fileVersion))
            {
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.UpdateVersionDownloaded);
                // The version string lets the update check compare it with the server's latest
                // version.
                return fileVersion;
            }

            TryToDeleteSelectedFile(fileName);
            return string.Empty;
        }

        public static async Task SendPendingErrorsAsync()
        {
            // Pending errors are handled only while the server answers the health check.
            if (await DrataRaWebApiService.Instance.GetHealthCheckAsync())
            {
                bool sendError = PendingErrorsUtility.GetCurrentPendingErrors().Count > 0;
                if (sendError)
                {
                    // Participants in the improvement program have pending errors sent
                    // automatically. Other users see the pending-errors window only when the
                    // matching setting is on.
                    if (!ValneviaSpiroProLicenseConfigFile.GetFileFromDefaultPath(true).ParticipatesToImprovementProgram)
                    {
                        if (SettingService.GetBoolean(SettingKey.ShowPendingErrorWindow, false))
                        {
                            new Views.FeedBack.PendingErrorsWindows().ShowDialog();
                        }
                    }
                    else
                    {
                        await PendingErrorsUtility.SendPendingErrorsToWebApi();
                    }
                }
            }
        }

        /// <summary>
        /// Checks the software registration
        /// </summary>
        public static async Task<bool> CheckRegistrationAsync()
        {
            // The true argument is passed through unchanged to the activation service's
            // registration check.
            return await ProgramActivationService.Instance.CheckRegistration(true);
        }

        /// <summary>
        /// Shows the advertisement popup when the user should be advertised
        /// </summary>
        public static void CheckForAdvertisement()
        {
            // When the platinum option is disabled, no advertisement is shown at all.
            if (VersionUtility.IsPlatinumOptionDisabled)
            {
                return;
            }

            // Free users see the promotional popup once, if not yet advertised, and the method
            // returns so that the platinum branch is skipped.
            if (!VersionUtility.IsPlatinumVersion && !AdvertisementService.FreeUserAlreadyAvertisedWithPromotional)
            {
                AdvertisementService.ShowActionPopup(AdvertisementUserType.Free, true);
                return;
            }

            // true = on startup
            if (VersionUtility.IsPlatinumVersion && AdvertisementService.PlatinumUserShouldBeAdvertised(true))
            {
                AdvertisementService.ShowActionPopup(AdvertisementUserType.Platinum, true);
            }
        }

        /// <summary>
        /// Called only on the net-edition path, before the stored database version is compared with
        /// this client.
        /// </summary>
        private static void SetLanguageAndCultureConfiguration()
        {
            CultureConfiguration.CurrentChosenLanguage = null;
            CultureConfiguration.ChangeUICulture(new CultureInfo(CultureConfiguration.CurrentChosenLanguage!.Name));
        }

        private static string GetLocalSwVersion()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? string.Empty;
        }

        private static async Task<bool> CheckForRemoteValneviaSpiroVersionAsync()
        {
            // Retrieve Db VALNEVIA sw version.
            var remoteValneviaSwVersion = SettingService.GetString(SettingKey.RemoteNetEditionSoftwareVersion);
            string localSwVersion = GetLocalSwVersion();

            // if not setting exists, simulate a "0.0.0" version on Db(forcing migration)
            if (string.IsNullOrWhiteSpace(remoteValneviaSwVersion))
            {
                // Using "0.0.0" makes a database with no stored version older than any real
                // client, so the migration branch below runs.
                remoteValneviaSwVersion = "0.0.0";
            }

            Version localVersion = new Version(localSwVersion);
            Version remoteVersion = new Version(remoteValneviaSwVersion);

            if (localVersion == remoteVersion)
            {
                return true;
            }

            // If DB Version is greater you cannot connect.
            if (remoteVersion > localVersion)
            {
                // An older client must not connect to a database already moved to a newer version,
                // so login stops with an error message.
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.ValneviaSpiroNetVersionLowerContactAdmin, null);
                return false;
            }

            // If local sw version is greater, execute migrations on the database
            // change db sw ValneviaSpiroVersion
            SettingService.UpdateSetting(SettingKey.RemoteNetEditionSoftwareVersion, true, localSwVersion);

            var dbContext = DrataRaDependencyInjector.Instance.Resolve<ValneviaDbContext>();
            try
            {
                // Migrations run only when the context reports pending ones.
                if ((await dbContext.Database.GetPendingMigrationsAsync()).Any())
                {
                    try
                    {
                        await dbContext.Database.MigrateAsync();
                    }
                    catch (Exception e)
                    {
                        ValneviaLogger.WriteErrorLog(e.Message);
                        ValneviaLogger.WriteErrorLog(e.InnerException);
                    }
                }

                return true;
            }
            finally
            {
                if (dbContext != null)
                {
                    await dbContext.DisposeAsync();
                }
            }
        }

        private static bool AreTablesAlreadyCreated()
        {
            var dbContext = DrataRaDependencyInjector.Instance.Resolve<ValneviaDbContext>();
            try
            {
                // Count forces a real query, so a missing table throws and the catch reports that
                // the tables do not exist.
                dbContext.Patients.Count();
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (dbContext != null)
                {
                    // The context is disposed synchronously here because the method is not async.
                    dbContext.Dispose();
                }
            }
        }

        /// <summary>
        /// Send analytics to WEBAPI
        /// </summary>
        private static async Task SendAnalyticsAsync()
        {
            // Analytics are generated and sent only for users who joined the improvement program
            // in the license config file.
            if (ValneviaSpiroProLicenseConfigFile.GetFileFromDefaultPath(true).ParticipatesToImprovementProgram)
            {
                AnalyticsRequestV4 analyticsRequestV4 = await AnalyticsService.GenerateAnalyticsRequestV4();

                await DrataRaWebApiService.Instance.SendAnalyticsAsync(analyticsRequestV4);
            }
        }

        /// <summary>
        /// Executes migration checks on first startup
        /// </summary>
        /// <param name="tablesAreAlreadyCreated">bool value</param>
        private static async Task FirstStartupMigrationCheckAsync(bool tablesAreAlreadyCreated)
        {
            // tablesAreAlreadyCreated false only on first installation when db has been created and migrations already applied
            if (tablesAreAlreadyCreated)
            {
                // On an existing schema only pending migrations are applied. Errors are logged and
                // swallowed, so startup continues even if migrating fails.
                var dbContext = DrataRaDependencyInjector.Instance.Resolve<ValneviaDbContext>();
                try
                {
                    if ((await dbContext.Database.GetPendingMigrationsAsync()).Any())
                    {
                        try
                        {
                            await dbContext.Database.MigrateAsync();
                        }
                        catch (Exception e)
                        {
                            ValneviaLogger.WriteErrorLog(e.Message);
                            ValneviaLogger.WriteErrorLog(e.InnerException);
                        }
                    }
                }
                finally
                {
                    if (dbContext != null)
                    {
                        await dbContext.DisposeAsync();
                    }
                }
            }
            else
            {
                // With no tables, MigrateAsync runs unconditionally to build the schema from
                // scratch. Errors are logged, and the context is disposed in the finally block.
                var dbContext = DrataRaDependencyInjector.Instance.Resolve<ValneviaDbContext>();
                try
                {
                    try
                    {
                        await dbContext.Database.MigrateAsync();
                    }
                    catch (Exception e)
                    {
                        ValneviaLogger.WriteErrorLog(e.Message);
                        ValneviaLogger.WriteErrorLog(e.InnerException);
                    }
                }
                finally
                {
                    if (dbContext != null)
                    {
                        await dbContext.DisposeAsync();
                    }
                }
            }
        }

        private static async Task CloseAndInstallUpdatesAsync(string fileName = "")
        {
            // An empty argument falls back to the default setup path in the download folder.
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = Path.Combine(MiscellaneousVariables.GetVALNEVIADownloadPath(), MiscellaneousVariables.SetupFileName);
            }

            if (File.Exists(fileName))
            {
                // The application closes first. The setup is started here only when
                // install-after-closing is off, because InstallUpdatesOnClosingApp starts it only
                // when that setting is on.
                await CloseTheSoftwareAsync();
                if (!SettingService.GetBoolean(SettingKey.Automatic_Install_Updates_after_App_Closing, false))
                {
                    Process.Start(fileName);
                }
            }
        }

        /// <summary>
        /// Deletion failures, such as a locked file or denied access, are logged and swallowed, so
        /// callers never see an exception from this cleanup.
        /// </summary>
        private static void TryToDeleteSelectedFile(string filename)
        {
            try
            {
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
            }
            catch (Exception e)
            {
                ValneviaLogger.WriteErrorLog("StartupControlUtility - TryToDeleteSelectedFile method failed: " + e.Message);
            }
        }
    }
}
