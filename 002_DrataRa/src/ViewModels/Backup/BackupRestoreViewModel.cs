/*
 * Drives database backup and restore from the UI. LaunchBackup asks for confirmation when password
 * protection is off, then RequestFile offers a save dialog with a timestamped .mirdb name and
 * hands the chosen path to DbBackupUtility, reporting success or failure. LaunchRestore checks
 * that the external restore utility exists, lets the user pick a backup, warns that the app will
 * restart, and queues the restore on the UI dispatcher. Both dialogs open in the last backup
 * folder setting and retry from the desktop when that folder throws UnauthorizedAccessException.
 */
using SyviVia.Enums;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using DrataRa.Helper.Utilities;
using DrataRa.Helpers;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.Services;
using DrataRa.Model.Services;
using DrataRa.Properties;
using DrataRa.Views;

namespace DrataRa.ViewModels.Backup
{
    public class BackupRestoreViewModel : DesertViewModel
    {
        /// <summary>
        /// It is resolved from the dependency injector by default, and the public setter allows
        /// another dialog implementation to be supplied.
        /// </summary>
        public IFileDialogService FileDialogService { get; set; } = DrataRaDependencyInjector.Instance.Resolve<IFileDialogService>();

        public async Task LaunchBackup()
        {
            // Without password protection, a backup is made only after the user agrees to go on
            // anyway; with protection, the file is requested directly.
            if (!GlobalSettingService.Instance.GetBooleanSetting(SettingKey.Is_Password_Protected_Mode_Active))
            {
                bool doBackup = ValneviaMessageBox.Instance.AskForConfirmationDialog(AppResources.PasswordNotPresentGoOnQuestion,
                    AppResources.GoOnAnyway.ToUpper());
                if (doBackup)
                {
                    await RequestFile();
                }
            }
            else
            {
                await RequestFile();
            }
        }

        private async Task RequestFile()
        {
            // Substring(1) removes the leading dot, so the filter is given the extension "mirdb".
            FileDialogFilter fileDialogFilter = new FileDialogFilter(AppResources2.ValneviaDbFiles, ".mirdb".Substring(1));

            string initialDirectory = UserService.Instance.GetStringSetting(SettingKey.Backup_Last_Folder_Path);

            // The yyyyMMdd_HHmmss stamp makes default names sort by time, and two names differ
            // unless their backups start in the same second.
            string filename = "VALNEVIASpiro" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".mirdb";

            FileDialogResult fileDialogResult;

            try
            {
                fileDialogResult = FileDialogService.SaveFile(initialDirectory, fileDialogFilter, AppResources2.CreateBackup, filename);
            }
            catch (UnauthorizedAccessException)
            {
                // Only an access failure on the remembered folder triggers this retry from the
                // desktop; other exceptions propagate to the caller.
                fileDialogResult = FileDialogService.SaveFile(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), fileDialogFilter, AppResources2.CreateBackup, filename);
            }

            // A null result skips the backup and shows no message.
            if (fileDialogResult != null)
            {

                if (await DbBackupUtility.BackupCurrentDatabase(fileDialogResult.FullPath))
                {
                    ValneviaMessageBox.Instance.ShowInfoMessage(AppResources2.BackupSuccessfulMessage);
                }
                else
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(AppResources2.BackupErrorMessage, null);
                }
            }
        }

        public void LaunchRestore()
        {
            // The restore depends on an external utility in the DbUtility subfolder, so its
            // absence stops the restore before any dialog is shown.
            if (!File.Exists(Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DbUtility"), "ValneviaSqliteDatabaseUtility.exe")))
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.RestoreUtilityNotFound, null);
                return;
            }

            var message = string.Format(AppResources2.ChooseBackupToRestore, AppResources._AppName, ".mirdb");

            FileDialogFilter fileDialogFilter = new FileDialogFilter(AppResources2.ValneviaDbFiles, ".mirdb".Substring(1));

            string initialDirectory = UserService.Instance.GetStringSetting(SettingKey.Backup_Last_Folder_Path);

            FileDialogResult fileDialogResult;

            try
            {
                fileDialogResult = FileDialogService.OpenFile(initialDirectory, fileDialogFilter, message, false);
            }
            catch (UnauthorizedAccessException)
            {
                fileDialogResult = FileDialogService.OpenFile(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), fileDialogFilter, message, false);
            }

            if (fileDialogResult == null)
            {
                return;
            }

            var valneviaSpiroWarningMessge = string.Format(AppResources2.RestoreDbWarning, AppResources._AppName);

            // The restore starts only after the restart warning is confirmed. It is posted to the
            // dispatcher, so this method returns before the asynchronous restore runs.
            if (ValneviaMessageBox.Instance.AskForConfirmationDialog(valneviaSpiroWarningMessge, AppResources.RestartNow))
            {
                Application.Current.Dispatcher.BeginInvoke(async () => await DbBackupUtility.RestoreDatabase(fileDialogResult));
            }
        }
    }
}
