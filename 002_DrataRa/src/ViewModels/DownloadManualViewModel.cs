using IxvaNia.Models.V5;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;

using DrataRa.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.Views;
using DrataRa.Properties;
using DrataRa.Services;

using System.Windows.Forms;

namespace DrataRa.ViewModels
{
    public class DownloadManualViewModel : DesertViewModel
    {
        #region class properties

        /// <summary>
        /// Gets or sets the available devices.
        /// </summary>
        /// <value>
        /// The available devices.
        /// </value>
        private readonly List<AvailableDeviceManuals> _availableDevices;
       
        /// <summary>
        /// Gets or sets the available manuals list.
        /// </summary>
        /// <value>
        /// The available manuals list.
        /// </value>
        public ObservableCollection<AvailableDeviceManuals> AvailableManualsList { get; set; }

        /// <summary>
        /// Gets or sets the manuals available languages.
        /// </summary>
        /// <value>
        /// The manuals available languages.
        /// </value>
        public ObservableCollection<string> ManualsAvailableLanguages { get; set; }

        /// <summary>
        /// Gets or sets the manual language selected.
        /// </summary>
        /// <value>
        /// The manual language selected.
        /// </value>
        private string _manualsLanguageSelected;

        /// <summary>
        /// Gets or sets the manual selected.
        /// </summary>
        /// <value>
        /// The manual selected.
        /// </value>
        private AvailableDeviceManuals _manualSelected;


        /// <summary>
        /// Gets or sets the close command.
        /// </summary>
        /// <value>
        /// The close command.
        /// </value>
        public SimpleCommand CloseCommand { get { return new SimpleCommand(ClosePopup); } }

        /// <summary>
        /// Gets or sets the manual languages selected.
        /// </summary>
        /// <value>
        /// The manual languages selected.
        /// </value>
        public string ManualsLanguageSelected
        {
            get
            {
                return _manualsLanguageSelected;
            }
            set
            {
                _manualsLanguageSelected = value;
                NotifyPropertyChanged(nameof(this.ManualsLanguageSelected));

                AvailableManualsList.Clear();

                foreach (var manual in this._availableDevices)
                {
                    if (manual.Language == this._manualsLanguageSelected)
                    {
                        AvailableManualsList.Add(manual);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the manual selected.
        /// </summary>
        /// <value>
        /// The manual selected.
        /// </value>
        public AvailableDeviceManuals ManualSelected
        {
            get
            {
                return _manualSelected;
            }
            set
            {
                _manualSelected = value;
                NotifyPropertyChanged(nameof(this.ManualSelected));

                if (value != null)
                {
                    DownloadManual(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is loading.
        /// </summary>
        /// <value>
        /// true if this instance is loading; otherwise, false.
        /// </value>
        private bool _isLoading;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is loading.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is loading; otherwise, <c>false</c>.
        /// </value>
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                NotifyPropertyChanged(nameof(this.IsLoading));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is downloading.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is downloading; otherwise, <c>false</c>.
        /// </value>
        private bool _isDownloading;

        /// <summary>
        /// The valnevia message box
        /// </summary>
        private readonly IValneviaMessageBox _valneviaMessageBox;


        #endregion


        #region init class
        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadManualViewModel"/> class.
        /// </summary>
        public DownloadManualViewModel()
        {
            _availableDevices = new List<AvailableDeviceManuals>();

            AvailableManualsList = new ObservableCollection<AvailableDeviceManuals>();
            ManualsAvailableLanguages = new ObservableCollection<string>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadManualViewModel"/> class.
        /// </summary>
        /// <param name="deviceName">Name of the device.</param>
        public DownloadManualViewModel(string deviceName)
        {
            this._valneviaMessageBox = DrataRaDependencyInjector.Instance.Resolve<IValneviaMessageBox>();

            _availableDevices = new List<AvailableDeviceManuals>();

            AvailableManualsList = new ObservableCollection<AvailableDeviceManuals>();
            ManualsAvailableLanguages = new ObservableCollection<string>();

            if (!string.IsNullOrWhiteSpace(deviceName))
            {
                GetAvailableManuals(deviceName);
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Gets the available manuals.
        /// </summary>
        /// <returns></returns>
        private async Task GetAvailableManuals(string deviceName)
        {
            IsLoading = true;

            var manuals = await DrataRaWebApiService.Instance
                .GetAvailableManualsForDevice(deviceName);

            if (manuals?.Resources != null && manuals.Resources.Count > 0)
            {
                _availableDevices.Clear();

                manuals.Resources.ForEach(resource =>
                {

                    resource.Date = resource.Date.Substring(0, 10);
                    _availableDevices.Add(resource);

                    if (!ManualsAvailableLanguages.Contains(resource.Language))
                    {
                        ManualsAvailableLanguages.Add(resource.Language);
                    }
                });

                var systemLanguage = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToUpper();

                ManualsLanguageSelected = ManualsAvailableLanguages.Contains(systemLanguage) ? systemLanguage
                    : ManualsAvailableLanguages.Contains("EN") ? "EN" : ManualsAvailableLanguages[0];
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(manuals?.Errors))
                {
                    this._valneviaMessageBox.ShowErrorMessage(manuals.Errors);
                    ClosePopup();
                }
            }

            if (manuals?.Resources?.Count == 0)
            {
                this._valneviaMessageBox.ShowWarningMessage(AppResources4.NoManualsAvailableMessage);
                ClosePopup();
            }

            IsLoading = false;
        }

        /// <summary>
        /// Downloads the manual.
        /// </summary>
        /// <param name="manual">The manual.</param>
        private async Task DownloadManual(AvailableDeviceManuals manual)
        {
            using var dialogWindow = new System.Windows.Forms.SaveFileDialog();

            dialogWindow.Filter = "PDF File|*.pdf";
            dialogWindow.FileName = manual.Name;

            if (dialogWindow.ShowDialog() == DialogResult.OK)
            {
                if (_isDownloading) return;

                _isDownloading = true;

                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.MANUAL_DOWNLOAD, _isDownloading);

                var result = await DrataRaWebApiService.Instance.DownloadResourceById(dialogWindow.FileName, manual.Key);

                if (result)
                {
                    this._valneviaMessageBox.ShowInfoMessage(AppResources3.ManualDownloadSuccessfullMessage);
                }
                else
                {
                    this._valneviaMessageBox.ShowErrorMessage(AppResources3.ManualDownloadErrorMessage);
                }

                _isDownloading = false;

                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.MANUAL_DOWNLOAD, _isDownloading);
            }
        }

        /// <summary>
        /// Closes the popup.
        /// </summary>
        private void ClosePopup()
        {
            PopupUtility.AvoidOtherPopups(false);
            PopupUtility.ClosePopup();
        }

        #endregion
    }
}
