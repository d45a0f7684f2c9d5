/*
 * Backs the print settings page: each bindable property starts from a stored setting and most
 * setters write changes straight back through SettingService. The company logo is held as raw
 * bytes plus a file name; choosing or deleting a logo updates both and drives CommentVisible and
 * whether the stretch choice can be used. Picking a stretch option sets the logo display width and
 * stores the choice. The constructor subscribes to CustomizationService.CustomFileObjectChanged to
 * show or hide option groups, and OnViewUnloaded unsubscribes, so the two must stay paired.
 */
using SyviVia.Enums;
using BradeRio;
using DrataRa.Enums;
using DrataRa.Helpers;
using DrataRa.Helpers.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.Services;
using DrataRa.Model.Services;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.Customization;
using System;
using System.Collections.Generic;
using System.IO;

namespace DrataRa.ViewModels.Settings.Content
{
    /// <summary>
    /// View Model for Print settings.
    /// </summary>
    internal class PrintSettingsViewModel : DesertViewModel
    {
        /// <summary>
        /// Logo width strings handed to the view: the first for the normal logo, the second for the
        /// stretched logo.
        /// </summary>
        private const string WIDTHIMGDEFAULT = "77";
        private const string WIDTHIMGSTRETCHED = "350";

        private bool _printOptionsHidden;
        private bool _printHeadersHidden;
        private bool _isLogoStretched;
        private bool _isLogoStretchEnable;
        /// <summary>
        /// Starts at the normal width; only the LogoStretchSelected setter switches it.
        /// </summary>
        private string _logoWidth = WIDTHIMGDEFAULT;
        public List<string> LogoStretchOptions { get; set; } = new List<string> { AppResources4.LogoStretch, AppResources4.LogoNotStretch };
        /// <summary>
        /// Starts at the not-stretched choice so that the constructor's first assignment returns
        /// early when the stored stretch flag is false.
        /// </summary>
        private string _logoStretchSelected = AppResources4.LogoNotStretch;

        private byte[] imageBuffer = SettingService.GetByteArray(SettingKey.Print_Company_Logo, false);
        private string fileName = SettingService.GetString(SettingKey.Print_Company_Logo, false);
        private string headerText1 = SettingService.GetString(SettingKey.DEFAULT_PRINTOUT_HEADER_1, false);
        private string headerText2 = SettingService.GetString(SettingKey.DEFAULT_PRINTOUT_HEADER_2, false);
        private string? _headerText3 = SettingService.GetString(SettingKey.DEFAULT_PRINTOUT_HEADER_3, false);
        private EnumObject<PaperSize> paperSizeSelected = EnumHelper.GetItemFromList(SettingService.GetSingle<PaperSize>(SettingKey.Print_Paper_Size, false));
        private bool _addMetadataToPdf = SettingService.GetBoolean(SettingKey.Print_Add_Metadata_To_PDF, false);
        private bool _enableDicomExport = SettingService.GetBoolean(SettingKey.Print_Allow_Dicom_Export, false);


        /// <summary>
        /// Initializes a new instance of the <see cref="PrintSettingsViewModel"/> class.
        /// </summary>
        public PrintSettingsViewModel()
        {
            // Subscribe first, then read the current customization once, so visibility is right
            // before any change event arrives.
            CustomizationService.CustomFileObjectChanged += CustomFileObjectChangedHandler;
            UpdateVisibilityBasedOnCustomFileObject();

            // The stretch choice can be used only when a stored logo was loaded.
            IsLogoStretchOrNotEnable = imageBuffer != null ? true : false;
            _isLogoStretched = SettingService.GetBoolean(SettingKey.PrintLogoStretch, false);
            // If the stored flag is true, this runs the full setter: LogoWidth becomes "350" and
            // the flag is written back. If it is false, the value equals the initial one and the
            // width stays "77".
            LogoStretchSelected = _isLogoStretched ? AppResources4.LogoStretch : AppResources4.LogoNotStretch;
        }
        public string LogoWidth
        {
            get => _logoWidth;
            set => ChangeProperty(ref _logoWidth, value);
        }
        /// <summary>
        /// Maps the chosen list entry to the stretch flag, the logo width and the stored
        /// PrintLogoStretch setting, in that order, before raising the change.
        /// </summary>
        public string LogoStretchSelected
        {
            get => _logoStretchSelected;
            set
            {
                // Re-selecting the current entry does nothing, so the setting is not rewritten.
                if (_logoStretchSelected == value)
                {
                    return;
                }

                _isLogoStretched = value == AppResources4.LogoStretch;
                LogoWidth = _isLogoStretched ? WIDTHIMGSTRETCHED : WIDTHIMGDEFAULT;
                SettingService.UpdateSetting(SettingKey.PrintLogoStretch, true, _isLogoStretched);
                ChangeProperty(ref _logoStretchSelected, value);
            }
        }
        public bool PrintOptionsHidden
        {
            get => _printOptionsHidden;
            set => ChangeProperty(ref _printOptionsHidden, value);
        }

        public bool PrintHeadersHidden
        {
            get => _printHeadersHidden;
            set => ChangeProperty(ref _printHeadersHidden, value);
        }
        public bool IsLogoStretchOrNotEnable
        {
            get => _isLogoStretchEnable;
            set => ChangeProperty(ref _isLogoStretchEnable, value);
        }

        public byte[]? ImageBuffer
        {
            get => imageBuffer;
            // Stores the new logo bytes and refreshes the dependent CommentVisible binding.
            set
            {
                if (imageBuffer == value)
                {
                    return;
                }

                ChangeProperty(ref imageBuffer, value);
                NotifyPropertyChanged(nameof(CommentVisible));
                // A null buffer is not written here; DeleteLogo resets the stored logo separately.
                if (imageBuffer != null)
                {
                    SettingService.UpdateSetting(SettingKey.Print_Company_Logo, false, imageBuffer);
                }
                IsLogoStretchOrNotEnable = true;
            }
        }

        /// <summary>
        /// True when there is no logo data: a null buffer or a zero-length one, e.g. after
        /// DeleteLogo.
        /// </summary>
        public bool CommentVisible => imageBuffer?.Length is 0 or null;

        /// <summary>
        /// Setting it raises CommentVisible as well and stores the new name.
        /// </summary>
        public string? FileName
        {
            get => fileName;
            set
            {
                if (FileName == value)
                {
                    return;
                }

                ChangeProperty(ref fileName, value);
                NotifyPropertyChanged(nameof(CommentVisible));
                SettingService.UpdateSetting(SettingKey.Print_Company_Logo, false, value);
            }
        }

        public string HeaderText1
        {
            get => headerText1;
            set => ChangeProperty(ref headerText1, value);
        }

        public string HeaderText2
        {
            get => headerText2;
            set => ChangeProperty(ref headerText2, value);
        }

        public string? HeaderText3
        {
            get => _headerText3;
            set => ChangeProperty(ref _headerText3, value);
        }

        public List<EnumObject<PaperSize>> PaperSizeList => EnumsLists.PaperSizeList;

        /// <summary>
        /// Persists the chosen enum value asynchronously without awaiting it; a null selection is
        /// kept locally but not stored.
        /// </summary>
        public EnumObject<PaperSize> PaperSizeSelected
        {
            get => paperSizeSelected;
            set
            {
                NotifyPropertyChanged(nameof(PaperSizeSelected));
                paperSizeSelected = value;
                if (value != null)
                {
                    SettingService.UpdateSettingAsync(SettingKey.Print_Paper_Size, false, value.EnumElement);
                }
            }
        }

        /// <summary>
        /// Each assignment raises the change and writes the setting, even when the value is
        /// unchanged.
        /// </summary>
        public bool AddMetadataToPDF
        {
            get => _addMetadataToPdf;
            set
            {
                ChangeProperty(ref _addMetadataToPdf, value);
                NotifyPropertyChanged(nameof(AddMetadataToPDF));
                SettingService.UpdateSetting(SettingKey.Print_Add_Metadata_To_PDF, false, value);
            }
        }

        public bool EnableDicomExport
        {
            get => _enableDicomExport;
            set
            {
                ChangeProperty(ref _enableDicomExport, value);
                NotifyPropertyChanged(nameof(EnableDicomExport));
                SettingService.UpdateSetting(SettingKey.Print_Allow_Dicom_Export, false, value);
            }
        }

        /// <summary>
        /// Gets the choose file command.
        /// </summary>
        /// <value>
        /// The choose file command.
        /// </value>
        public RelayCommand ChooseFileCommand
        {
            // A new command wrapping ChooseFile is created on every read.
            get => new (ChooseFile);
        }

        public RelayCommand DeleteLogoCommand
        {
            get => new(DeleteLogo);
        }

        /// <summary>
        /// Chooses the file.
        /// </summary>
        private void ChooseFile(object obj)
        {
            // The dialog starts in the process's current working directory.
            string curDir = Directory.GetCurrentDirectory();
            IFileDialogService fileDialogService = new WpfFileDialogService();
            // Nothing changes when the dialog is cancelled or fails. On success the bytes are
            // assigned before the name, so the logo is stored and the stretch option enabled
            // first.
            if (FileDialogUtility.OpenImageFile(out FileDialogResult result, fileDialogService, 5, curDir))
            {
                ImageBuffer = result.GetFileContent();
                FileName = result.FileName;
            }
        }

        /// <summary>
        /// Re-evaluates the hidden flags whenever the customization file changes.
        /// </summary>
        private void CustomFileObjectChangedHandler(object sender, EventArgs e)
        {
            UpdateVisibilityBasedOnCustomFileObject();
        }

        private void UpdateVisibilityBasedOnCustomFileObject()
        {
            // Each flag reflects whether the customization says that settings group must be
            // hidden.
            PrintOptionsHidden = CustomizationService.Instance.MustBeHidden(CustomizationItem.SettingsPrintOptions);
            PrintHeadersHidden = CustomizationService.Instance.MustBeHidden(CustomizationItem.SettingsPrintPrintoutConfiguration);
        }

        private void DeleteLogo(object obj)
        {
            // With no logo loaded there is nothing to delete.
            if (ImageBuffer == null) return;

            FileName = string.Empty;
            ImageBuffer = null;
            IsLogoStretchOrNotEnable = false;
            // Clears the view state first, then restores the stored logo setting to its default.
            SettingService.ResetSettingToDefault(SettingKey.Print_Company_Logo);
        }

        /// <inheritdoc />
        public override void OnViewUnloaded()
        {
            base.OnViewUnloaded();
            // Removes the subscription made in the constructor, so the static event no longer
            // keeps this instance alive or calls into it.
            CustomizationService.CustomFileObjectChanged -= CustomFileObjectChangedHandler;
        }
    }
}
