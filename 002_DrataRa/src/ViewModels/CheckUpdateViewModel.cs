/*
 * Checks a web service for a newer release of the application, reports the outcome in popups, and
 * then either downloads the setup file or installs one already on disk. CheckForUpdates fetches
 * the version response and fills the bound properties. It also sets IsUpdateAvailableOnDisk, which
 * decides what ConfirmCommand (UpdateSoftware) does. UpdateSoftware checks free disk space and
 * keeps offering another location until the space suffices or the user gives up. It then runs the
 * download on the UI dispatcher and reports the result through app events. The shared
 * StartupCheckUtility.UpdatesDownloadingInProgress flag stops a second check or download from
 * starting while one is running.
 */
using SyviVia.Enums;
using IxvaNia.V1;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using DrataRa.Enums;
using DrataRa.Helper.Utilities;
using DrataRa.Helpers.GlobalVariables;
using DrataRa.Helpers.Services;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Views;

namespace DrataRa.ViewModels
{
    class CheckUpdateViewModel : DesertViewModel
    {
        /// <summary>
        /// Cached version response. GetNewWebVersionInfo fills it on first use, so CheckForUpdates
        /// and IsEnoughSpaceInDrive reuse one web call per instance.
        /// </summary>
        private VersionResponse _versionResponse;
        private Boolean _isLoading;
        private Boolean _isUpdateAvailable;
        /// <summary>
        /// Set to true by CheckForUpdates when the setup file on disk matches the latest version.
        /// UpdateSoftware then installs that file instead of downloading.
        /// </summary>
        private Boolean IsUpdateAvailableOnDisk = false;
        private String _fileSetupDescription = AppResources2.DownloadFileSize;
        private String _title = String.Empty;
        private String _completeProductName = VersionUtility.GetProductNameAndVersion(false);
        private String _whatsNewInVersion = String.Empty;
        private Int64 _fileSize;
        public String _updateNumVersion = String.Empty;
        private Boolean _doNotShowAnyMore;
        public String DownloadURL { get; set; } = String.Empty;
        private String _versionNotes;
        private Boolean _isCriticalUpdate;
        private String _buttonActionText = AppResources2.Download;

        public CheckUpdateViewModel()
        {
            // Placeholder heading, replaced as soon as UpdateNumVersion is assigned.
            WhatNewInVersion = "What's new in Version 1.2";
        }

        #region Property
        public Boolean IsLoading
        {
            get { return _isLoading; }
            set { ChangeProperty(ref _isLoading, value); }
        }
        public Boolean IsUpdateAvailable
        {
            get { return _isUpdateAvailable; }
            set { ChangeProperty(ref _isUpdateAvailable, value); }
        }
        public String FileSetupDescription
        {
            get { return _fileSetupDescription; }
            set { ChangeProperty(ref _fileSetupDescription, value); }
        }
        public String Title
        {
            get { return _title; }
            set { ChangeProperty(ref _title, value); }
        }
        public String CompleteProductName
        {
            get { return _completeProductName; }
            set { ChangeProperty(ref _completeProductName, value); }
        }
        public Int64 FileSize
        {
            get { return _fileSize; }
            set { ChangeProperty(ref _fileSize, value); }
        }
        public Boolean DoNotShowAnyMore
        {
            get => _doNotShowAnyMore;
            set
            {
                // The setting is written and RemoveUpdatePopUp is raised on every assignment. A
                // true value stores true with 0, and a false value stores false with 1.
                ChangeProperty(ref _doNotShowAnyMore, value);
                if (value)
                {
                    SettingService.UpdateSetting(SettingKey.Search_for_Update_at_Startup, true, 0);
                }
                else
                {
                    SettingService.UpdateSetting(SettingKey.Search_for_Update_at_Startup, false, 1);
                }
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.RemoveUpdatePopUp, false);
            }
        }
        public String WhatNewInVersion
        {
            get { return _whatsNewInVersion; }
            set { ChangeProperty(ref _whatsNewInVersion, value); }
        }
        public String VersionNotes
        {
            get { return _versionNotes; }
            set { ChangeProperty(ref _versionNotes, value); }
        }
        public String UpdateNumVersion
        {
            get => _updateNumVersion;
            set
            {
                ChangeProperty(ref _updateNumVersion, value);
                // The heading follows the version number. For example, "1.3" gives the
                // WhatsNewInVersion resource text followed by " 1.3".
                WhatNewInVersion = AppResources1.WhatsNewInVersion + " " + value;
            }
        }
        public Boolean IsCriticalUpdate
        {
            get { return _isCriticalUpdate; }
            set
            {
                ChangeProperty(ref _isCriticalUpdate, value);
                // The notes text is derived from the flag, so setting IsCriticalUpdate also
                // replaces VersionNotes.
                VersionNotes = value ? AppResources1.CriticalUpdateInfo : AppResources1.StandardUpdatesInfo;
            }
        }
        public String ButtonActionText
        {
            get { return _buttonActionText; }
            set { ChangeProperty(ref _buttonActionText, value); }
        }

        #endregion

        #region Command
        public SimpleCommand ConfirmCommand
        {
            // A new command wrapping UpdateSoftware is created on every read of the property.
            get => new(UpdateSoftware);
        }
        public SimpleCommand CancelCommand => new(() => { PopupUtility.ClosePopup(false); });
        public SimpleCommand ReleaseNotesCommand => new(OpenReleaseNotes);

        #endregion
        /// <summary>
        /// Check for updates
        /// </summary>
        public async Task CheckForUpdates()
        {
            // While a download is running, an attention popup replaces the current one and the
            // method returns before any web call.
            if (StartupCheckUtility.UpdatesDownloadingInProgress)
            {
                await Task.Delay(1);
                OutcomePopup view = new OutcomePopup { DataContext = new OutcomePopupViewModel(OutcomeType.ATTENTION, AppResources1.UpdateManager, AppResources2.UpdatesDownloadInProgress, null) };
                PopupUtility.ClosePopup(false);
                PopupUtility.ShowNewPopup(view, PopupType.GENERAL_POPUP);
                return;
            }

            IsLoading = true;

            // Comes from the cache when a response was already fetched.
            VersionResponse versionResponse = await GetNewWebVersionInfo();

            // The string returned for the setup file in the download folder is compared with
            // LatestVersion. A match switches the dialog to install mode, and this happens even
            // when the response carries an error.
            string installedVersion = StartupCheckUtility.NotifyUpdatesReadyToInstallOnDisk(Path.Combine(MiscellaneousVariables.GetVALNEVIADownloadPath(), MiscellaneousVariables.SetupFileName));
            if (installedVersion != null && installedVersion.Equals(versionResponse.LatestVersion))
            {
                ButtonActionText = AppResources2.InstallNow;
                FileSetupDescription = AppResources2.FileDownloadedReady;
                IsUpdateAvailableOnDisk = true;
            }

            // An empty Error means the call succeeded. Any error text leads to the no-internet
            // failure popup instead.
            if (String.IsNullOrEmpty(versionResponse.Error))
            {
                IsCriticalUpdate = versionResponse.IsCritical;
                UpdateNumVersion = versionResponse.LatestVersion;
                // Integer division truncates, so a FileSize of 5,000,000 is shown as 4,882.
                FileSize = versionResponse.FileSize / 1024;

                // An update counts as available only when the server offers a download and
                // VersionUtility reports the latest version as needed.
                IsUpdateAvailable = versionResponse.IsDownloadAvailable && VersionUtility.IsUpdateNeeded(versionResponse.LatestVersion);

                if (!IsUpdateAvailable)
                {
                    OutcomePopup view = new OutcomePopup { DataContext = new OutcomePopupViewModel(OutcomeType.ATTENTION, AppResources1.UpdateManager, AppResources2.NoAvailableUpdates, null) };
                    PopupUtility.ClosePopup(false);
                    PopupUtility.ShowNewPopup(view, PopupType.GENERAL_POPUP);
                }
            }
            else
            {
                OutcomePopup view = new OutcomePopup { DataContext = new OutcomePopupViewModel(OutcomeType.FAILURE, AppResources1.UpdateManager, AppResources2.NoInternetConnectionForUpdates, null) };
                PopupUtility.ClosePopup(false);
                PopupUtility.ShowNewPopup(view, PopupType.GENERAL_POPUP);
            }

            IsLoading = false;
        }

        /// <summary>
        /// Open Rlelease notes
        /// </summary>
        private void OpenReleaseNotes()
        {
            // Opens a fixed web page through the shell, so the system's default handler shows it.
            ProcessStartInfo sInfo = new()
            {
                FileName = "http://www.vendor-site.example",
                UseShellExecute = true
            };
            Process.Start(sInfo);
        }

        /// <summary>
        /// Update Software if new update is available
        /// </summary>
        private async Task UpdateSoftware()
        {
            // Install path: closes the popup and starts installing the downloaded file without any
            // space check.
            if (IsUpdateAvailableOnDisk)
            {
                await Task.Delay(1);
                PopupUtility.ClosePopup(false);
                StartupCheckUtility.InstallDownloadedUpdates();
                return;
            }

            string downloadFilePath = string.Empty;
            string downloadTemporaryFilePath = string.Empty;

            // The setup file and its temporary file default to the same download folder.
            downloadFilePath = Path.Combine(MiscellaneousVariables.GetVALNEVIADownloadPath(), MiscellaneousVariables.SetupFileName);
            downloadTemporaryFilePath = Path.Combine(MiscellaneousVariables.GetVALNEVIADownloadPath(), MiscellaneousVariables.TempSetupFileName);

            Boolean isSpaceOk = false;
            // For example, "C:\dl\setup.exe" gives "C:\". An empty root, as for a relative path,
            // ends the method silently.
            string driveToCheck = Path.GetPathRoot(downloadFilePath);
            if (string.IsNullOrEmpty(driveToCheck))
                return;

            isSpaceOk = await IsEnoughSpaceInDrive(driveToCheck);

            PopupUtility.ClosePopup(false);

            // Runs while space is short. Declining the question or cancelling the save dialog
            // returns without downloading. A chosen file moves both the setup path and the
            // temporary path to its folder. A path with no root asks again, and otherwise the new
            // drive is rechecked.
            while (!isSpaceOk)
            {
                if(ValneviaMessageBox.Instance.AskForConfirmationDialog(string.Format(AppResources1.ThereIsNoSpaceInDriveWantChange, driveToCheck),null, null))
                {
                    var saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "setup files (*.exe)|*.exe";
                    saveFileDialog.RestoreDirectory = true;
                    saveFileDialog.FileName = MiscellaneousVariables.SetupFileName;

                    if (saveFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        downloadFilePath = saveFileDialog.FileName;
                        try
                        {
                            string directory = Path.GetDirectoryName(downloadFilePath);
                            downloadTemporaryFilePath = System.IO.Path.Combine(directory, MiscellaneousVariables.TempSetupFileName);
                        }
                        catch
                        {
                            // Path.GetDirectoryName failing on the chosen name abandons the
                            // update.
                            return;
                        }
                        driveToCheck = Path.GetPathRoot(downloadFilePath);
                        if (string.IsNullOrEmpty(driveToCheck))
                            continue;

                        isSpaceOk = await IsEnoughSpaceInDrive(driveToCheck);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }

            // Checked again after the dialogs. If a download is already running, only an info
            // message is shown.
            if (StartupCheckUtility.UpdatesDownloadingInProgress)
            {
                ValneviaMessageBox.Instance.ShowInfoMessage(AppResources2.UpdatesDownloadInProgress);
                return;
            }

            ValneviaMessageBox.Instance.ShowInfoMessage(AppResources2.DownloadStartedYouWillInform);

            // Set before dispatching and cleared inside the dispatched delegate once the download
            // has succeeded or failed.
            StartupCheckUtility.UpdatesDownloadingInProgress = true;

            // Awaiting the DispatcherOperation waits only until the async lambda hands back its
            // Task, so this method can return while the download continues. The outcome is
            // reported only through the two events.
            await System.Windows.Application.Current.Dispatcher.InvokeAsync(async () =>
             {
                 if (await DrataRaWebApiService.Instance.DownloadInstallationFile(downloadFilePath, downloadTemporaryFilePath))
                 {
                     AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.UpdatesDownloadSucceded, null);
                 }
                 else
                 {
                     AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.UpdatesDownloadFailed, null);
                 }
                 StartupCheckUtility.UpdatesDownloadingInProgress = false;
             });
        }

        /// <summary>
        /// check is hard drive contain enought space
        /// </summary>
        private async Task<Boolean> IsEnoughSpaceInDrive(string driveToCheck)
        {
            // A drive counts only if its Name equals the root string exactly and its free space is
            // strictly greater than the raw FileSize from the response. With no matching drive,
            // the result is false.
            DriveInfo[] allDrives = DriveInfo.GetDrives();
            VersionResponse versionResponse = await GetNewWebVersionInfo();

            foreach (DriveInfo d in allDrives)
            {
                if (d.Name == driveToCheck && d.TotalFreeSpace > versionResponse.FileSize)
                {
                    return true;
                }
            }

            return false;
        }

        private async Task<VersionResponse> GetNewWebVersionInfo()
        {
            // The ??= operator stores only a non-null result, so a null response causes a new
            // request on the next call.
            return _versionResponse ??= await DrataRaWebApiService.Instance.GetVersionByStartup();
        }

    }
}
