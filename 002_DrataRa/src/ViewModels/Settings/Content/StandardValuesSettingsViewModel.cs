/*
 * Backs the standard-values settings page: default doctor and technician names plus one signature
 * image for each role, tied to the current user. Signatures are read and written through an
 * ISignatureUnitOfWork resolved from the dependency injector, keyed by the user id and a
 * SignatureTarget. Loading runs at construction and again whenever a name changes. Importing reads
 * an image file the user picks and checks it first, and clearing marks the role's signatures as
 * not current. The two names are saved only when the view unloads.
 */
using MaterialDesignThemes.Wpf;
using SyviVia.Enums;
using BradeRio;
using Microsoft.Win32;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Views;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;

namespace DrataRa.ViewModels.Settings.Content
{
    /// <summary>
    /// View Model for StandardValues settings.
    /// </summary>
    internal class StandardValuesSettingsViewModel : DesertViewModel
    {
        /// <summary>
        /// The current user's id, or 0 when no user is logged in; every signature query uses it.
        /// </summary>
        private readonly int _userId;
        private readonly ISignatureUnitOfWork _signatureUnitOfWork;

        /// <summary>
        /// The signature record last loaded or imported for each role; the clear commands check it.
        /// </summary>
        private Signature? _currentDoctorSignature;
        private ImageSource? _doctorSignatureImage;
        private Signature? _currentTechnicianSignature;
        private ImageSource? _technicianSignatureImage;



        private string? _medicalDoctor = SettingService.GetString(SettingKey.Default_MedicalDoctor, false);

        public string? MedicalDoctor
        {
            get => _medicalDoctor;
            set
            {
                ChangeProperty(ref _medicalDoctor, value);
                // Reloads the doctor signature without awaiting it; the query uses the user id and
                // role, not the new name.
                _ = LoadCurrentSignatureAsync(SignatureTarget.Doctor);
            }
        }

        public ImageSource? DoctorSignatureImage
        {
            get => _doctorSignatureImage;
            set
            {
                // Also raises HasDoctorSignature so the view can switch between image and
                // placeholder.
                ChangeProperty(ref _doctorSignatureImage, value);
                NotifyPropertyChanged(nameof(HasDoctorSignature));
            }
        }

        public bool HasDoctorSignature => DoctorSignatureImage != null;


        public SimpleCommand ImportDoctorSignatureCommand => new SimpleCommand(ImportDoctorSignature);

        public SimpleCommand ClearDoctorSignatureCommand => new SimpleCommand(ClearDoctorSignature);

        private string? _technician = SettingService.GetString(SettingKey.Default_Technician, false);

        public string? Technician
        {
            get => _technician;
            set
            {
                ChangeProperty(ref _technician, value);
                _ = LoadCurrentSignatureAsync(SignatureTarget.Technician);
            }
        }

        public ImageSource? TechnicianSignatureImage
        {
            get => _technicianSignatureImage;
            set
            {
                ChangeProperty(ref _technicianSignatureImage, value);
                NotifyPropertyChanged(nameof(HasTechnicianSignature));
            }
        }

        public bool HasTechnicianSignature => TechnicianSignatureImage != null;

        public SimpleCommand ImportTechnicianSignatureCommand => new SimpleCommand(ImportTechnicianSignature);

        public SimpleCommand ClearTechnicianSignatureCommand => new SimpleCommand(ClearTechnicianSignature);
        /// <summary>
        /// Initializes a new instance of the <see cref="StandardValuesSettingsViewModel"/> class.
        /// </summary>
        public StandardValuesSettingsViewModel()
        {
            // Taken once; a later change of logged-in user is not picked up by this instance.
            _userId = UserService.Instance.User?.Id ?? 0;
            _signatureUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISignatureUnitOfWork>();

            // Load the current signature on first load
            _ = LoadCurrentSignatureAsync(SignatureTarget.Doctor);
            // Both loads start without being awaited, so the images appear when each query
            // completes.
            _ = LoadCurrentSignatureAsync(SignatureTarget.Technician);
        }

        /// <summary>
        /// Fetches the current signature for one role and shows its image, or null when none
        /// exists. Any failure is reported in a message box rather than thrown.
        /// </summary>
        private async Task LoadCurrentSignatureAsync(SignatureTarget signatureTarget)
        {
            try
            {
                if (signatureTarget == SignatureTarget.Technician)
                {
                    _currentTechnicianSignature = await _signatureUnitOfWork.GetCurrentSignatureByUserIdAsync(_userId, SignatureTarget.Technician);
                    if (_currentTechnicianSignature != null)
                    {
                        TechnicianSignatureImage = ConvertBytesToImage(_currentTechnicianSignature.SignatureImageBytes);
                    }
                    else
                    {
                        TechnicianSignatureImage = null;
                    }
                }
                else
                {
                    _currentDoctorSignature = await _signatureUnitOfWork.GetCurrentSignatureByUserIdAsync(_userId, SignatureTarget.Doctor);
                    if (_currentDoctorSignature != null)
                    {
                        DoctorSignatureImage = ConvertBytesToImage(_currentDoctorSignature.SignatureImageBytes);
                    }
                    else
                    {
                        DoctorSignatureImage = null;
                    }
                }
            }
            catch (Exception ex)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(
                    AppResources4.ErrorLoadingSignature + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Flow: pick and check a file, read its bytes, store them as the user's current doctor
        /// signature, then show the stored image.
        /// </summary>
        private async Task ImportDoctorSignature()
        {
            string? filePath = SelectImageFile(AppResources4.SelectSignature);
            if (string.IsNullOrEmpty(filePath))
            {
                // Cancel or a rejected file ends the import with no change.
                return;
            }

            try
            {
                Task<byte[]> imageBytes = File.ReadAllBytesAsync(filePath);

                // The image shown is built from the record the unit of work returns, not from the
                // file bytes directly.
                _currentDoctorSignature = await _signatureUnitOfWork.SetCurrentSignatureAsync(_userId, SignatureTarget.Doctor, imageBytes.Result);

                if (_currentDoctorSignature != null)
                {
                    DoctorSignatureImage = ConvertBytesToImage(_currentDoctorSignature.SignatureImageBytes);
                    ValneviaMessageBox.Instance.ShowInfoMessage(AppResources4.SignatureUpdatedSuccessfully);
                }

                // Asks WPF to re-evaluate command availability after the signature change.
                CommandManager.InvalidateRequerySuggested();
            }
            catch (Exception ex)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(
                    AppResources4.ErrorImportingSignature + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Marks stored signatures as not current only if one was loaded, but always clears the
        /// local record and image.
        /// </summary>
        private async Task ClearDoctorSignature()
        {
            if (_currentDoctorSignature != null)
            {
                await _signatureUnitOfWork.SetAllSignaturesAsNotCurrentAsync(_userId, SignatureTarget.Doctor);
            }
            _currentDoctorSignature = null;
            DoctorSignatureImage = null;
        }

        private async Task ImportTechnicianSignature()
        {
            string? filePath = SelectImageFile(AppResources4.SelectSignature);
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            try
            {
                Task<byte[]> imageBytes = File.ReadAllBytesAsync(filePath);

                _currentTechnicianSignature = await _signatureUnitOfWork.SetCurrentSignatureAsync(_userId, SignatureTarget.Technician, imageBytes.Result);

                if (_currentTechnicianSignature != null)
                {
                    TechnicianSignatureImage = ConvertBytesToImage(_currentTechnicianSignature.SignatureImageBytes);
                    ValneviaMessageBox.Instance.ShowInfoMessage(AppResources4.SignatureUpdatedSuccessfully);
                }

                CommandManager.InvalidateRequerySuggested();
            }
            catch (Exception ex)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(
                    AppResources4.ErrorImportingSignature + ": " + ex.Message);
            }
        }

        private async Task ClearTechnicianSignature()
        {
            if (_currentTechnicianSignature != null)
            {
                await _signatureUnitOfWork.SetAllSignaturesAsNotCurrentAsync(_userId, SignatureTarget.Technician);
            }
            _currentTechnicianSignature = null;
            TechnicianSignatureImage = null;
        }

        /// <summary>
        /// Returns a path only for a chosen, existing file with an allowed extension and a size of
        /// at most 1048576 bytes. Otherwise it returns null, after showing an error for a rejected
        /// file or an exception.
        /// </summary>
        private string? SelectImageFile(string title)
        {
            try
            {
                OpenFileDialog dialog = new()
                {
                    Title = title,
                    Filter = "Images (*.png;*.jpg;*.jpeg;*.bmp)|*.png;*.jpg;*.jpeg;*.bmp",
                    Multiselect = false,
                    CheckFileExists = true
                };

                string? filePath = dialog.ShowDialog() == true ? dialog.FileName : null;

                if (filePath == null)
                {
                    return null;
                }

                if (!IsAllowedImageFormat(filePath))
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.UnsupportedImageFormat);
                    return null;
                }

                FileInfo fileInfo = new FileInfo(filePath);

                // A file of exactly 1048576 bytes passes; one byte more is rejected.
                if (fileInfo.Length > 1048576)
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.FileTooLarge);
                    return null;
                }

                return filePath;
            }
            catch (Exception ex)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(
                    AppResources4.ErrorDuringFileSelection + " : " + ex.Message
                );
                return null;
            }
        }

        /// <summary>
        /// Checks if the image file is of an allowed format.
        /// </summary>
        private static bool IsAllowedImageFormat(string path)
        {
            string[] allowedExtensions = { ".png", ".jpg", ".jpeg", ".bmp" };
            // Lower-casing makes the check case-insensitive: "sign.PNG" gives ".png" and passes,
            // while a name with no extension gives "" and fails.
            string? extension = Path.GetExtension(path)?.ToLowerInvariant();

            return Array.Exists(allowedExtensions, e => e == extension);
        }
        /// <summary>
        /// Converts an array of bytes to a WPF ImageSource.
        /// </summary>
        private static ImageSource? ConvertBytesToImage(byte[]? bytes)
        {
            try
            {
                // Null or empty data yields no image rather than an error.
                if (bytes == null || bytes.Length == 0)
                    return null;

                using var stream = new MemoryStream(bytes);

                var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                bitmap.BeginInit();
                // OnLoad decodes the whole image during EndInit, so the bitmap stays usable after
                // the using block disposes the stream.
                bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
                // Freezing makes the bitmap read-only and usable from threads other than the one
                // that created it.
                bitmap.Freeze();

                return bitmap;
            }
            catch (Exception ex)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(
                    AppResources4.ErrorDuringImageSaving + " : " + ex.Message);
                return null;
            }
        }

        private void SaveMedicalDoctor()
        {
            SettingService.UpdateSetting(SettingKey.Default_MedicalDoctor, true, MedicalDoctor);
        }
        private void SaveTechnician()
        {
            SettingService.UpdateSetting(SettingKey.Default_Technician, true, Technician);
        }
        /// <summary>
        /// The names are persisted here rather than in their setters, so edits are stored only once
        /// the view unloads.
        /// </summary>
        public override void OnViewUnloaded()
        {
            SaveTechnician();
            SaveMedicalDoctor();
        }
    }
}
