/*
 * Device page that builds a left-hand menu of device actions and shows the chosen action's content
 * or popup. Menu buttons are rebuilt from the connected device's capabilities on load and on every
 * connect or disconnect event, and a click routes through ChangeSelection. CurrentSelectedItem is
 * the shared state: ChangeSelection skips repeated picks, and SearchTheCurrentItemDeviceSetting
 * highlights the matching button. SearchInSettings replaces the menu with one button per matching
 * keyword and resets the selection to UNKNOWN, so the next click on any item is acted on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DrataRa.Enums;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.ViewModels;
using DrataRa.ViewModels.Device;
using BradeRio;
using MidaVik;
using DrataRa.Popups;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for DeviceUserControl.xaml
    /// </summary>
    public partial class DeviceUserControl : DesertUserControl
    {

        #region AUX

        /// <summary>
        /// View model resolved from the injector; it is the DataContext, the binding source for the
        /// manual-download button's IsEnabled, and is told to drop its event subscriptions on
        /// Unloaded.
        /// </summary>
        private DeviceViewModel _vm;
        private bool _isDownloading;

        /// <summary>
        /// Last item acted on by ChangeSelection; a request for the same item again is ignored.
        /// </summary>
        internal DeviceMenuItem CurrentSelectedItem { get; private set; }
        /// <summary>
        /// Scratch list refilled by GetContents on each call; callers get a copy through ToArray.
        /// </summary>
        private List<string> StringContentsList = new List<string>();

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// The base constructor receives the events this control listens to; each one arrives in
        /// OnEventChanged.
        /// </summary>
        public DeviceUserControl() : base(
            DesertEvent.TEST_DOWNLOADED, 
            DesertEvent.DEVICE_DISCONNECTION, 
            DesertEvent.DEVICE_CONNECTED
        )
        {
            InitializeComponent();
            _vm = (DeviceViewModel)DrataRaDependencyInjector.Instance.Resolve<DeviceViewModel>();
            DataContext = _vm;

            // The menu is built before UPDATE is selected, so the new buttons get their highlight
            // from the selection step.
            this.Loaded += (a, b) =>
            {
                GetAllDeviceSettings();
                ChangeSelection(DeviceMenuItem.UPDATE);
            };

            // Unsubscribing here stops the view model from reacting to events while the control is
            // off screen.
            this.Unloaded += (a, b) =>
            {
                _vm.UnSubscribeEvents();
            };
        }


        #endregion


        #region EVENTS

        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);

            if (appEvent == DesertEvent.DEVICE_CONNECTED)
                DeviceChangeConnection(true);
            else if (appEvent == DesertEvent.DEVICE_DISCONNECTION)
                DeviceChangeConnection(false);
            else if(appEvent == DesertEvent.TEST_DOWNLOADED)
            {
                // This shows the update page after a download, for example when DownloadDataPopup
                // unloads. It does nothing if UPDATE is already the current item.
                ChangeSelection(DeviceMenuItem.UPDATE);                              
            }
        }
      
        #endregion

        #region AUX

        /// <summary>
        /// The menu is rebuilt first so that buttons depending on the device appear or vanish. Then
        /// every button, including Update, is enabled or disabled to match the connection state.
        /// </summary>
        private void DeviceChangeConnection(bool deviceConnected)
        {
            GetAllDeviceSettings();

            foreach (var b in menuButtons.Children)
                ((DeviceMenuButton)(b as DeviceMenuButton)).IsEnabled = deviceConnected;
        }

        private void ChangeMenu(object sender, MouseButtonEventArgs e)
        {
            DeviceMenuButton btn = (DeviceMenuButton)sender;
            ChangeSelection(btn.MenuItem);
        }


        internal virtual void ChangeSettingsContent(object newContent)
        {
            settingsContent.Content = newContent;
        }

        /// <summary>
        /// Returns at once for the current item or UNKNOWN. IMPORT and EXPORT open popups but still
        /// become the current item, so clicking the same one again is ignored until another item is
        /// picked. HOME_CARE and MANUAL_DOWNLOAD return before the selection changes.
        /// </summary>
        internal async void ChangeSelection(DeviceMenuItem item)
        {
            string key;
            if (CurrentSelectedItem == item || item == DeviceMenuItem.UNKNOWN)
                return;

            switch (item)
            {
                case DeviceMenuItem.UPDATE:
                    ChangeSettingsContent(new DeviceUpdateUserControl());
                    break;

                case DeviceMenuItem.IMPORT_ARCHIVE:
                    PopupUtility.ShowNewPopup(new ImportDbPopup(), PopupType.GENERAL_POPUP);
                    break;

                case DeviceMenuItem.EXPORT_ARCHIVE:
                    PopupUtility.ShowNewPopup(new SaveFileValneviaXPopup(), PopupType.GENERAL_POPUP);
                    break;

                case DeviceMenuItem.HOME_CARE:
                    return;
                case DeviceMenuItem.MANUAL_DOWNLOAD:
                   
                    if(VersionUtility.IsOfflineVersion())
                    {
                        ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.DownloadManualNotAvailableWhenUsingOfflineVersion);
                        return;
                    }

                   
                    // The device name is checked before it is used as the manual key; a blank name
                    // is treated as no device connected.
                    key = MainUserControlViewModel.Instance.ConnectedDevice.Info.Name;
                    if(string.IsNullOrWhiteSpace(key))
                    {
                        ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.DeviceNotConnected);
                        return;
                    }                   

                    // Example: the name " Pro X " with CodProt 7 gives "prox?codProt=7". The name
                    // is trimmed, lowercased and has its spaces removed, then the protocol code is
                    // appended as a query parameter.
                    key = key.Trim().ToLower().Replace(" ", string.Empty) + "?codProt=" +
                        MainUserControlViewModel.Instance.ConnectedDevice.Info.CodProt;
                    PopupUtility.ShowNewPopup(new DownloadDeviceManual(key), PopupType.GENERAL_POPUP);

                    return;
                    
                default:
                    break;
            }

            CurrentSelectedItem = item;
            SearchTheCurrentItemDeviceSetting();
        }

        /// <summary>
        /// Reports an error and returns false when the connected device is PIN protected; otherwise
        /// returns true.
        /// </summary>
        private bool DevicePINUnlocked()
        {
            if (MainUserControlViewModel.Instance.ConnectedDevice.Status.IsPinProtected)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.DevicePinProtected);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Update is always listed. Manual download needs a connected device. Import and export
        /// also need the SendArchive capability. The highlight is reapplied at the end because the
        /// buttons are new objects.
        /// </summary>
        private void GetAllDeviceSettings()
        {
            var index = 0;
            menuButtons.Children.Clear();
            // Children.Add returns the new child's index, which is used to reach the just-added
            // button and set its tooltip.
            index = menuButtons.Children.Add(GetButtonStylized(AppResources.Update, DeviceMenuItem.UPDATE));
            ((DeviceMenuButton)(menuButtons.Children[index] as DeviceMenuButton)).ToolTip = ToolTipResources.DEVICEUpdate;



            if (MainUserControlViewModel.Instance != null && MainUserControlViewModel.Instance.ConnectedDevice != null)
            {
                if (MainUserControlViewModel.Instance.ConnectedDevice.IsCapabilitySupported(DeviceCapability.SendArchive))
                {
                    index = menuButtons.Children.Add(GetButtonStylized(AppResources.DownloadFromDeviceToDb, DeviceMenuItem.IMPORT_ARCHIVE));
                    ((DeviceMenuButton)(menuButtons.Children[index] as DeviceMenuButton)).ToolTip = ToolTipResources.DEVICEImport;

                    index = menuButtons.Children.Add(GetButtonStylized(AppResources.DownloadFromDeviceToFile, DeviceMenuItem.EXPORT_ARCHIVE));
                    ((DeviceMenuButton)(menuButtons.Children[index] as DeviceMenuButton)).ToolTip = ToolTipResources.DEVICEExport;
                }

                index = menuButtons.Children.Add(GetButtonStylized(AppResources3.ManualDownload, DeviceMenuItem.MANUAL_DOWNLOAD));
                ((DeviceMenuButton)(menuButtons.Children[index] as DeviceMenuButton)).ToolTip = AppResources3.ManualDownloadTooltip;
            }
            SearchTheCurrentItemDeviceSetting();
        }

        /// <summary>
        /// Every button is wired to ChangeMenu, so a click goes to ChangeSelection with the
        /// button's MenuItem.
        /// </summary>
        private DeviceMenuButton GetButtonStylized(string title, DeviceMenuItem deviceMenuItem, bool isSearching = false)
        {
            var button = new DeviceMenuButton();
            button.Click = ChangeMenu;
            button.MenuItem = deviceMenuItem;
            button.ButtonText = title;
            button.text.TextWrapping = TextWrapping.WrapWithOverflow;
            // The style is assigned before Height is read below, so a height set by that style is
            // what gets scaled.
            button.Style = GeneralGrid.Resources["menuButtonsStyle"] as Style;
            button.defaultBackgroundMouseOverBrush = ResourcesUtility.TransparentBrush;
            button.defaultForegroundMouseOverBrush = ResourcesUtility.BlackBrush;
            button.ButtonTextForeground = ResourcesUtility.ThirdSystemBrush;
            button.Cursor = Cursors.Hand;

            // Search result buttons are drawn at 60% of the normal height and in bold, to set them
            // apart from the normal menu.
            if (isSearching)
            {
                button.Height *= 0.6;
                button.FontWeight = FontWeights.Bold;
            }

            switch (deviceMenuItem)
            {
                case DeviceMenuItem.UPDATE:
                    button.ButtonImageSource = (ImageSource)Application.Current.FindResource("ImportData-MaterialDesign");
                    break;
                   
                case DeviceMenuItem.IMPORT_ARCHIVE:
                    button.ButtonImageSource = (ImageSource)Application.Current.FindResource("ExportData-MaterialDesign");
                    break;
                    
                case DeviceMenuItem.EXPORT_ARCHIVE:
                    button.ButtonImageSource = (ImageSource)Application.Current.FindResource("SaveToFile_MaterialDesign");
                    break;

                case DeviceMenuItem.MANUAL_DOWNLOAD:
                    button.ButtonImageSource = (ImageSource)Application.Current.FindResource("SaveToFile_MaterialDesign");
                    // Only the manual-download button follows the view model's IsEnabled, through
                    // a one-way binding.
                    Binding binding = new Binding("IsEnabled")
                    {
                        Source = _vm,
                        Mode = BindingMode.OneWay
                    };
                    button.SetBinding(MenuItem.IsEnabledProperty, binding);
                    break;
                    
                default:
                    break;
            }


            return button;
        }

        /// <summary>
        /// Highlights only the button whose MenuItem equals CurrentSelectedItem; after a search
        /// sets UNKNOWN, none is highlighted.
        /// </summary>
        private void SearchTheCurrentItemDeviceSetting()
        {
            foreach (var child in menuButtons.Children)
                (child as DeviceMenuButton).IsSelected = (child as DeviceMenuButton).MenuItem == CurrentSelectedItem;
        }
        #endregion

        #region Search

        /// <summary>
        /// Clears the content area and the menu, then asks each enum value for its keywords and
        /// adds a button for each match. Setting UNKNOWN means a later click on any result is not
        /// skipped as a repeat.
        /// </summary>
        public void SearchInSettings(string textToSearch)
        {
            ChangeSettingsContent(null);
            menuButtons.Children.Clear();
            CurrentSelectedItem = DeviceMenuItem.UNKNOWN;
            // Values of SettingsMenuItem are cast to DeviceMenuItem by their underlying numbers.
            foreach (SettingsMenuItem item in Enum.GetValues(typeof(SettingsMenuItem)))
            {
                var contents = GetContents((DeviceMenuItem)item);
                var list = GetButtons(contents, textToSearch, (DeviceMenuItem)item);
                foreach (var button in list)
                    menuButtons.Children.Add(button);
            }

            // With no matches, a placeholder control is shown whose reset action restores the full
            // menu.
            if (menuButtons.Children.Count == 0)
            {
                // NO MATCH => visualize the fake control
                var noMatchSettings = new NoMatchSettingsUserControl();
                noMatchSettings.OnResetSearching += () => ResetSearching();
                ChangeSettingsContent(noMatchSettings);
            }
        }

        /// <summary>
        /// Restores the full menu and empties the content area; CurrentSelectedItem stays as it
        /// was, so UNKNOWN after a search leaves nothing highlighted.
        /// </summary>
        private void ResetSearching()
        {
            GetAllDeviceSettings();
            ChangeSettingsContent(null);
        }

        /// <summary>
        /// The first entry of contents is the section title and the rest are keywords. Example:
        /// title "Update" with "Device" matching gives the label "Update\Device", and a second
        /// match gives "...\Serial".
        /// </summary>
        private List<DeviceMenuButton> GetButtons(string[] contents, string textToSearch, DeviceMenuItem deviceMenuItem)
        {
            var buttonsToReturn = new List<DeviceMenuButton>();

            if (contents == null || contents.Length == 0)
                return buttonsToReturn;

            var mainText = contents[0];
            contents = contents[1..];


            string textToShow;
            // Case-insensitive match at the start of a word: "ser" matches "Serial" but not
            // "user". Escaping makes characters like "." literal. A null search becomes empty,
            // which matches any text containing a word character.
            var regex = new Regex($@"(?i)\b({Regex.Escape(textToSearch ?? string.Empty)})\w*");

            foreach (var content in contents)
            {
                if (regex.IsMatch(content))
                {
                    if (buttonsToReturn.Count == 0)
                        textToShow = mainText + "\\" + content;
                    else
                        textToShow = "...\\" + content;

                    buttonsToReturn.Add(GetButtonStylized(textToShow, deviceMenuItem, true));
                }
            }

            // The title alone is tried only when no keyword matched, so one section never shows
            // both kinds of button.
            if (buttonsToReturn.Count == 0 && regex.IsMatch(mainText))
                buttonsToReturn.Add(GetButtonStylized(mainText, deviceMenuItem, true));

            return buttonsToReturn;
        }

        /// <summary>
        /// Returns the title first, then the keywords for the item. It returns an empty array for
        /// import and export when the device lacks SendArchive, and for unlisted items; GetButtons
        /// then adds nothing.
        /// </summary>
        private string[] GetContents(DeviceMenuItem settingsMenuItem)
        {
            if (StringContentsList == null)
                StringContentsList = new List<string>();
            else
                StringContentsList.Clear();


            switch (settingsMenuItem)
            {
                case DeviceMenuItem.UPDATE:
                    StringContentsList.Add(AppResources.Update);
                    StringContentsList.Add(AppResources.Device);
                    StringContentsList.Add(AppResources.SerialNumberShort);
                    StringContentsList.Add(AppResources.CorrectDevice);
                    break;
                   
                case DeviceMenuItem.IMPORT_ARCHIVE:
                    if (MainUserControlViewModel.Instance.ConnectedDevice.IsCapabilitySupported(DeviceCapability.SendArchive))
                    {
                        StringContentsList.Add(AppResources.ImportArchive);
                        StringContentsList.Add(AppResources.Device);
                    }
                    break;
                    
                case DeviceMenuItem.EXPORT_ARCHIVE:
                    if (MainUserControlViewModel.Instance.ConnectedDevice.IsCapabilitySupported(DeviceCapability.SendArchive))
                    {
                        StringContentsList.Add(AppResources.ExportArchive);
                        StringContentsList.Add(ExportResources.PatientsAndTestsStep_GourpSelectionTitle);
                        StringContentsList.Add(ExportResources.PatientsAndTestsStep_DateIntervalEnabledTtile);
                    }
                    break;
                   
                case DeviceMenuItem.MANUAL_DOWNLOAD:
                    StringContentsList.Add(AppResources3.ManualDownload);
                    break;
                default:
                    break;
            }

            return StringContentsList.ToArray();
        }
        #endregion
    }
}
