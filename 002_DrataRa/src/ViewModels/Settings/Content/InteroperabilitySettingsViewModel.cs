/*
 * Keeps three interoperability folder paths editable from the settings view: a patient file folder
 * and two spirometry result folders, WSP and PDF. They are read from UserService when the view
 * model is created, and a change to any one of them saves all three through SettingService.
 * OpenDialog lets the user pick a folder and routes it, by command parameter, to the matching
 * property, so the save happens there as well.
 */
using SyviVia.Enums;
using System.Windows.Forms;
using DrataRa.Helpers.Services;

namespace DrataRa.ViewModels.Settings.Content
{
    class InteroperabilitySettingsViewModel : DesertViewModel
    {
        #region Private Fields

        /// <summary>
        /// Read once at creation with false as the flag argument; saving later goes through
        /// SettingService with true, not through UserService.
        /// </summary>
        private string _patientSrvPath = UserService.Instance.GetValue(SettingKey.InteroperabilityRfiPatientSrvFilePath, false);
        private string _spiroResultsWspPath = UserService.Instance.GetValue(SettingKey.InteroperabilityRfiWspResultsFilePath, false);
        private string _spiroResultsPdfPath = UserService.Instance.GetValue(SettingKey.InteroperabilityRfiPdfResultsFilePath, false);

        #endregion

        #region Propiedades

        public string PatientSrvPath
        {
            get =>_patientSrvPath;
            set
            {
                ChangeProperty(ref _patientSrvPath, value);
                SaveCustomPaths();
            }
        }

        public string SpiroResultsWspPath
        {
            get => _spiroResultsWspPath; 
            set
            {
                ChangeProperty(ref _spiroResultsWspPath, value);
                SaveCustomPaths();
            }
        }

        public string SpiroResultsPdfPath
        {
            get => _spiroResultsPdfPath; 
            set
            {
                ChangeProperty(ref _spiroResultsPdfPath, value);
                SaveCustomPaths();
            }
        }
        #endregion
        #region Comandos

        /// <summary>
        /// Each read returns a new RelayCommand, and the folder dialog is disposed when the lambda
        /// ends.
        /// </summary>
        public RelayCommand OpenDialog {
            get {
                return new RelayCommand(param => 
                {
                    using (FolderBrowserDialog folderDlg = new FolderBrowserDialog())
                    {
                        DialogResult result = folderDlg.ShowDialog();
                        if (result == DialogResult.OK)
                        {
                            string folderPath = folderDlg.SelectedPath;
                            // A parameter other than "Patient", "SpiroWsp" or "SpiroPdf" matches
                            // no case, and so does a non-string one, which becomes null; in both
                            // cases the chosen folder is discarded.
                            string stringParam = param as string;

                            switch (stringParam)
                            {
                                case "Patient":
                                    PatientSrvPath = folderPath;
                                    break;
                                case "SpiroWsp":
                                    SpiroResultsWspPath = folderPath;
                                    break;
                                case "SpiroPdf":
                                    SpiroResultsPdfPath = folderPath;
                                    break;
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Writes all three keys on every change, so picking one folder also rewrites the other two
        /// with their current values.
        /// </summary>
        private void SaveCustomPaths()
        {
            SettingService.UpdateSetting(SettingKey.InteroperabilityRfiPatientSrvFilePath, true, PatientSrvPath);
            SettingService.UpdateSetting(SettingKey.InteroperabilityRfiWspResultsFilePath, true, SpiroResultsWspPath);
            SettingService.UpdateSetting(SettingKey.InteroperabilityRfiPdfResultsFilePath, true, SpiroResultsPdfPath);
        }

        #endregion
    }
}
