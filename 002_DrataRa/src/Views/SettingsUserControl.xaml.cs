/*
 * Builds the settings page: a column of menu buttons and a content area that shows one settings
 * panel at a time. GetAllSettings rebuilds the menu from the platform flag, the current user and
 * customization switches, both on load and whenever the customization file object changes.
 * Clicking a button goes through ChangeMenu to ChangeSelection, which records CurrentSelectedItem,
 * re-marks the highlighted button and swaps in a newly created panel. Typing two or more
 * characters in the search box replaces the menu with smaller result buttons built from each
 * visible section's localized labels, and clicking one selects that section the same way.
 */
using GaltaTia.Enums;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DrataRa.Enums;
using DrataRa.Helpers.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.Models;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.Customization;
using DrataRa.ViewModels.Settings;

namespace DrataRa.Views
{
    /// <summary>
    /// Logica di interazione per SettingsUserControl.xaml
    /// </summary>
    public partial class SettingsUserControl : DesertUserControl
    {
        /// <summary>
        /// Read only by GetAllSettings, where the interoperability standard decides whether the
        /// Interoperability button is offered.
        /// </summary>
        private readonly IAppConfiguration _appConfiguration;

        /// <summary>
        /// Compared against each button's MenuItem to set the highlight; searching resets it to
        /// UNKNOWN so that any later click passes the equality guard in ChangeSelection.
        /// </summary>
        internal SettingsMenuItem CurrentSelectedItem { get; private set; }

        /// <summary>
        /// Scratch buffer reused by GetContents on every call; callers get a copy through ToArray,
        /// so clearing it for the next section leaves earlier arrays intact.
        /// </summary>
        private List<string> _stringContentsList = new List<string>();

        public SettingsUserControl(IAppConfiguration appConfiguration)
        {
            InitializeComponent();

            _appConfiguration = appConfiguration;
            DataContext = new SettingsViewModel();

            // The menu built in the constructor is rebuilt on Loaded, when the panel has a real
            // ActualHeight for SetCornerRadius, and General is then opened as the initial section.
            Loaded += (a, b) =>
            {
                GetAllSettings();

                ChangeSelection(SettingsMenuItem.GENERAL);
            };

            // The event is reached through the type name, so the handler stays referenced, and
            // this control stays reachable, until Window_Closed removes it.
            CustomizationService.CustomFileObjectChanged += CustomFileObjectChangedHandler;

            // Runs before layout, so menuButtons.ActualHeight is still 0 here; SetCornerRadius
            // then sees any positive button height as at least -2 and rounds only the top corners
            // until Loaded rebuilds the menu.
            UpdateVisibilityBasedOnCustomFileObject();
        }

        private void CustomFileObjectChangedHandler(object sender, EventArgs e)
        {
            UpdateVisibilityBasedOnCustomFileObject();
        }

        private void UpdateVisibilityBasedOnCustomFileObject()
        {
            GetAllSettings();
        }

        /// <summary>
        /// Unsubscribes the handler added in the constructor.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            CustomizationService.CustomFileObjectChanged -= CustomFileObjectChangedHandler;
        }

        /// <summary>
        /// Opens a settings section: updates the highlight first, then raises the loading
        /// indicator, then replaces the content with a new panel instance for the item.
        /// </summary>
        internal void ChangeSelection(SettingsMenuItem item)
        {
            // Reselecting the current section does nothing, and UNKNOWN is never applied, since it
            // only marks the no-selection state used during search.
            if (CurrentSelectedItem == item || item == SettingsMenuItem.UNKNOWN)
            {
                return;
            }

            CurrentSelectedItem = item;

            SearchTheCurrentItemSetting();
            // Only the DATABASE case and the default branch lower the loading indicator again
            // within this method.
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.MasterShowLoadingControl, true);

            switch (item)
            {
                case SettingsMenuItem.GENERAL:
                    ChangeSettingsContent(new GeneralSettingsUserControl());
                    break;

                case SettingsMenuItem.PRINT:
                    ChangeSettingsContent(new PrintSettingsUserControl());
                    break;

                case SettingsMenuItem.INTERPRETATION:
                    ChangeSettingsContent(new InterpretationSettingsUserControl());
                    break;

                case SettingsMenuItem.TEST:
                    ChangeSettingsContent(new TestSettingsUserControl());
                    break;

                case SettingsMenuItem.PRIVACY:
                    ChangeSettingsContent(new PrivacySettingsUserControl());
                    break;

                case SettingsMenuItem.STANDARD_VALUES:
                    ChangeSettingsContent(new StandardValuesSettingsUserControl());
                    break;

                case SettingsMenuItem.CLOUD_SERVICES:
                    ChangeSettingsContent(new VALNEVIACloudServiceUserControl());
                    break;

                case SettingsMenuItem.USERS:
                    ChangeSettingsContent(new UsersSettingsUserControl());
                    break;

                case SettingsMenuItem.DATABASE:
                    ChangeSettingsContent(new MySqlSettingsUserControl());
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.MasterShowLoadingControl, false);
                    break;

                case SettingsMenuItem.INTEROPERABILITY:
                    ChangeSettingsContent(new InteroperabilitySettingsUserControl());
                    break;

                // Items with no case, such as UNKNOWN, leave the content unchanged and only lower
                // the loading indicator.
                default:
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.MasterShowLoadingControl, false);
                    break;
            }
        }

        /// <summary>
        /// Click handler shared by every menu and search-result button; the sender is cast, so it
        /// is only attached to SettingsMenuButton instances by GetButtonStylized.
        /// </summary>
        private void ChangeMenu(object sender, MouseButtonEventArgs e)
        {
            SettingsMenuButton currentButton = (SettingsMenuButton)sender;

            scrollViewerParent.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

            ChangeSelection(currentButton.MenuItem);
        }

        internal virtual void ChangeSettingsContent(object newContent)
        {
            settingsContent.Content = newContent;
        }

        /// <summary>
        /// Searches are run only for trimmed text of at least two characters; shorter text,
        /// including an emptied box, brings back the full menu.
        /// </summary>
        private void SearchButton_TextChanged(object sender, TextChangedEventArgs e)
        {
            string textToSearch = SearchButton.PlacehoderTextBox.Text.Trim();

            if (textToSearch.Length < 2)
            {
                GetAllSettings();
                return;
            }

            SearchInSettings(textToSearch);
        }

        /// <summary>
        /// Clears and refills the menu buttons in a fixed order, then reapplies corner rounding and
        /// the selection highlight so that a rebuild keeps the current section marked.
        /// </summary>
        private void GetAllSettings()
        {
            menuButtons.Children.Clear();

            // With no logged-in user this falls back to false, giving the non-admin menu.
            bool isAdminUser = UserService.Instance.User?.IsSuperUser ?? false;

            // In this branch the customization flags are not consulted: General, Users and
            // Database always appear, and an admin gets Privacy where other users get Print,
            // Interpretation, Test and Standard Values.
            if (VersionUtility.IsNetVersion)
            {
                menuButtons.Children.Add(GetButtonStylized(AppResources.Generals, SettingsMenuItem.GENERAL));

                if (isAdminUser)
                {
                    menuButtons.Children.Add(GetButtonStylized(AppResources.Privacy, SettingsMenuItem.PRIVACY));
                }
                else
                {
                    menuButtons.Children.Add(GetButtonStylized(AppResources.Print, SettingsMenuItem.PRINT));
                    menuButtons.Children.Add(GetButtonStylized(AppResources.Interpretation, SettingsMenuItem.INTERPRETATION));
                    menuButtons.Children.Add(GetButtonStylized(AppResources.Test, SettingsMenuItem.TEST));
                    menuButtons.Children.Add(GetButtonStylized(AppResources.StandardValues, SettingsMenuItem.STANDARD_VALUES));
                }

                menuButtons.Children.Add(GetButtonStylized(AppResources.Users, SettingsMenuItem.USERS));
                menuButtons.Children.Add(GetButtonStylized(AppResources4.Database, SettingsMenuItem.DATABASE));
            }
            else
            {
                // Outside that branch, each customization flag can remove one button, while
                // General, Print and Test are always present.
                bool hideUsers = CustomizationService.Instance.MustBeHidden(CustomizationItem.SettingsUsers);
                bool hideDefaultValues = CustomizationService.Instance.MustBeHidden(CustomizationItem.SettingsDefaultValues);
                bool hideInterpretation = CustomizationService.Instance.MustBeHidden(CustomizationItem.SettingsInterpretation);

                // The Interoperability button appears only while no interoperability standard is
                // configured.
                bool isDefaultStandard = _appConfiguration.InteroperabilityStandard == InteroperabilityStandard.None;

                menuButtons.Children.Add(GetButtonStylized(AppResources.Generals, SettingsMenuItem.GENERAL));
                menuButtons.Children.Add(GetButtonStylized(AppResources.Print, SettingsMenuItem.PRINT));
                if (!hideInterpretation)
                {
                    menuButtons.Children.Add(GetButtonStylized(AppResources.Interpretation, SettingsMenuItem.INTERPRETATION));
                }

                menuButtons.Children.Add(GetButtonStylized(AppResources.Test, SettingsMenuItem.TEST));

                if (!CustomizationService.Instance.MustBeHidden(CustomizationItem.SettingsUsers))
                {
                    menuButtons.Children.Add(GetButtonStylized(AppResources.Privacy, SettingsMenuItem.PRIVACY));
                }

                if (!hideDefaultValues)
                {
                    menuButtons.Children.Add(GetButtonStylized(AppResources.StandardValues, SettingsMenuItem.STANDARD_VALUES));
                }

                if (!hideUsers)
                {
                    menuButtons.Children.Add(GetButtonStylized(AppResources.Users, SettingsMenuItem.USERS));
                }

                if (isDefaultStandard)
                {
                    menuButtons.Children.Add(GetButtonStylized(AppResources.Interoperability, SettingsMenuItem.INTEROPERABILITY));
                }
            }

            SetCornerRadius();
            SearchTheCurrentItemSetting();
        }

        /// <summary>
        /// Marks exactly the buttons whose MenuItem equals CurrentSelectedItem; after a search
        /// several result buttons may share that item and are all marked.
        /// </summary>
        private void SearchTheCurrentItemSetting()
        {
            // Without a SynchronizationContext on the calling thread the highlight pass is skipped
            // entirely.
            if (SynchronizationContext.Current == null)
            {
                return;
            }

            foreach (SettingsMenuButton item in menuButtons.Children)
            {
                item.IsSelected = item.MenuItem == CurrentSelectedItem;
            }
        }

        /// <summary>
        /// Rounds the top corners of the first button and decides whether the surrounding border
        /// keeps rounded bottom corners, based on whether the buttons fill the panel.
        /// </summary>
        private void SetCornerRadius()
        {
            // Starts from full rounding, which stays when the menu is empty or the buttons are
            // shorter than the panel.
            borderButtons.CornerRadius = new CornerRadius(12);

            if (menuButtons.Children.Count == 0)
            {
                return;
            }

            ((SettingsMenuButton)menuButtons.Children[0]).BorderCornerRadius = new CornerRadius(11, 11, 0, 0);

            // Sums the fixed button heights: for example seven normal buttons give 7 × 40 = 280,
            // or seven search results give 7 × 24 = 168.
            double height = 0;

            foreach (SettingsMenuButton item in menuButtons.Children)
            {
                height += item.Height;
            }

            // The 2-unit margin treats buttons that come within 2 of the panel height as filling
            // it, e.g. 280 against an ActualHeight of 281 squares the bottom corners, since 280 ≥
            // 279.
            if (height < menuButtons.ActualHeight - 2)
            {
                return;
            }
            if (height >= menuButtons.ActualHeight - 2)
            {
                borderButtons.CornerRadius = new CornerRadius(12, 12, 0, 0);
            }
        }

        /// <summary>
        /// Creates one menu button wired to ChangeMenu with shared style, colours and an icon
        /// chosen by section; items without an icon case, such as UNKNOWN, get no image.
        /// </summary>
        private SettingsMenuButton GetButtonStylized(string title, SettingsMenuItem settingMenuItem, bool isSearching = false)
        {
            var resButton = new SettingsMenuButton();
            resButton.Click = ChangeMenu;
            resButton.MenuItem = settingMenuItem;
            resButton.ButtonText = title;
            resButton.Text.TextWrapping = TextWrapping.WrapWithOverflow;
            resButton.Style = GeneralGrid.Resources["menuButtonsStyle"] as System.Windows.Style;
            resButton.defaultBackgroundMouseOverBrush = ResourcesUtility.TransparentBrush;
            resButton.defaultForegroundMouseOverBrush = ResourcesUtility.BlackBrush;
            resButton.ButtonTextForeground = ResourcesUtility.ThirdSystemBrush;
            resButton.Cursor = Cursors.Hand;
            resButton.Height = 40;

            // Search results are 40 × 0.6 = 24 units tall and bold, which keeps many matches
            // compact in the column.
            if (isSearching)
            {
                resButton.Height *= 0.6;
                resButton.FontWeight = FontWeights.Bold;
            }

            switch (settingMenuItem)
            {
                case SettingsMenuItem.GENERAL:
                    resButton.ButtonImageSource = (ImageSource)Application.Current.FindResource("Settings-MaterialDesign");
                    break;

                case SettingsMenuItem.PRINT:
                    resButton.ButtonImageSource = (ImageSource)Application.Current.FindResource("PrintBlack-MaterialDesign");
                    break;

                case SettingsMenuItem.INTERPRETATION:
                    resButton.ButtonImageSource = (ImageSource)Application.Current.FindResource("SaveToFile_MaterialDesign");
                    break;

                case SettingsMenuItem.TEST:
                    resButton.ButtonImageSource = (ImageSource)Application.Current.FindResource("Tests_MaterialDesign");
                    break;

                case SettingsMenuItem.PRIVACY:
                    resButton.ButtonImageSource = (ImageSource)Application.Current.FindResource("Privacy_MaterialDesign");
                    break;

                case SettingsMenuItem.STANDARD_VALUES:
                    resButton.ButtonImageSource = (ImageSource)Application.Current.FindResource("DefaultValues_MaterialDesign");
                    break;

                case SettingsMenuItem.USERS:
                    resButton.ButtonImageSource = (ImageSource)Application.Current.FindResource("Users_MaterialDesign");
                    break;

                case SettingsMenuItem.DATABASE:
                    resButton.ButtonImageSource = (ImageSource)Application.Current.FindResource("ExportData-MaterialDesign");
                    break;

                case SettingsMenuItem.INTEROPERABILITY:
                    resButton.ButtonImageSource = (ImageSource)Application.Current.FindResource("Interoperability-MaterialDesign");
                    break;
            }

            return resButton;
        }

        /// <summary>
        /// Turns one section's label list into search-result buttons: the first entry is the
        /// section title and the rest are searched; only when none of them match is the title
        /// itself tested.
        /// </summary>
        private List<SettingsMenuButton> GetButtons(string[] contents, string textToSearch, SettingsMenuItem settingsMenuItem)
        {
            var buttons = new List<SettingsMenuButton>();

            if (contents == null || contents.Length == 0)
            {
                return buttons;
            }

            // GetContents puts the section title first, so it is split off here and the remaining
            // entries are matched against the text.
            string key = contents[0];

            contents = contents[1..contents.Length];

            string content;

            // Case-insensitive match of the escaped text at the start of a word, so regex
            // characters in the input are taken literally; for example "pap" matches "Paper size"
            // but not "Wallpaper".
            var regex = new System.Text.RegularExpressions.Regex(@"(?i)\b(" + System.Text.RegularExpressions.Regex.Escape(textToSearch ?? string.Empty) + @")\w*");

            foreach (string value in contents)
            {
                if (regex.IsMatch(value))
                {
                    // Only the first match shows the full "Title\Entry" path; later matches in the
                    // same section show "...\Entry", so for three matches the buttons read
                    // "Print\Logo", "...\Paper size" and so on.
                    if (buttons.Count == 0)
                    {
                        content = key + "\\" + value;
                    }
                    else
                    {
                        content = "..." + "\\" + value;
                    }

                    buttons.Add(GetButtonStylized(content, settingsMenuItem, true));
                }
            }

            // A title-only match adds a single button with the bare title; if entries matched, the
            // title is not added a second time.
            if (buttons.Count == 0)
            {
                if (regex.IsMatch(key))
                {
                    buttons.Add(GetButtonStylized(key, settingsMenuItem, true));
                }
            }

            return buttons;
        }

        /// <summary>
        /// Shows search results restricted to the sections the current menu would show, in
        /// SettingsMenuItem declaration order, and shows a no-match panel when nothing is found.
        /// </summary>
        public void SearchInSettings(string textToSearch)
        {
            // Clears the open panel first so no section stays displayed beside the result list.
            ChangeSettingsContent(null);
            // Rebuilds the normal menu only to learn which sections are currently allowed, so a
            // search never surfaces a section hidden by platform, user or customization rules.
            GetAllSettings();
            var visibleItems = new HashSet<SettingsMenuItem>();
            foreach (SettingsMenuButton visibleButton in menuButtons.Children)
            {
                visibleItems.Add(visibleButton.MenuItem);
            }
            menuButtons.Children.Clear();
            // With UNKNOWN selected, no result is highlighted and clicking any result passes the
            // equality check in ChangeSelection.
            CurrentSelectedItem = SettingsMenuItem.UNKNOWN;

            foreach (SettingsMenuItem item in Enum.GetValues(typeof(SettingsMenuItem)))
            {
                if (!visibleItems.Contains(item))
                {
                    continue;
                }

                // Sections with no case in GetContents get an empty array, for which GetButtons
                // returns no buttons, so they never appear in results.
                string[] contents = GetContents(item);

                var buttons = GetButtons(contents, textToSearch, item);

                foreach (SettingsMenuButton button in buttons)
                {
                    menuButtons.Children.Add(button);
                }
            }

            // The no-match panel's reset callback restores the full menu and empties the search
            // box through ResetSearching.
            if (menuButtons.Children.Count == 0)
            {
                var noMatchSettingsUserControl = new NoMatchSettingsUserControl();

                noMatchSettingsUserControl.OnResetSearching += ResetSearching;

                ChangeSettingsContent(noMatchSettingsUserControl);
            }

            SetCornerRadius();
        }

        /// <summary>
        /// Restores the full menu, leaves the content area empty and clears the search text.
        /// </summary>
        private void ResetSearching()
        {
            GetAllSettings();
            ChangeSettingsContent(null);
            SearchButton.PlacehoderTextBox.Text = "";
        }

        /// <summary>
        /// Returns the section title followed by the searchable labels of that section, in the
        /// current language since they come from the resource classes.
        /// </summary>
        private string[] GetContents(SettingsMenuItem settingsMenuItem)
        {
            // Recreates the buffer if it has become null, otherwise clears it so no labels from
            // the previous section carry over.
            if (_stringContentsList == null)
            {
                _stringContentsList = new List<string>();
            }
            else
            {
                _stringContentsList.Clear();
            }

            switch (settingsMenuItem)
            {
                case SettingsMenuItem.GENERAL:

                    _stringContentsList.Add(AppResources.Generals);
                    _stringContentsList.Add(AppResources.Language);
                    _stringContentsList.Add(AppResources.UnitSystem);
                    _stringContentsList.Add(AppResources.StandardActions);
                    _stringContentsList.Add(AppResources.Updates);
                    _stringContentsList.Add(AppResources.InstallAllUpdates);
                    _stringContentsList.Add(AppResources.InstallOnlyCriticalUpdates);
                    _stringContentsList.Add(AppResources.NotInstallUpdates);
                    _stringContentsList.Add(AppResources.MetricUnit);
                    _stringContentsList.Add(AppResources.ImperialUnit);
                    break;

                case SettingsMenuItem.PRINT:

                    _stringContentsList.Add(AppResources.Print);
                    _stringContentsList.Add(AppResources.Logo);
                    _stringContentsList.Add(AppResources.PaperSize);
                    break;

                case SettingsMenuItem.INTERPRETATION:

                    _stringContentsList.Add(AppResources.PrimaryAuthor);
                    _stringContentsList.Add(AppResources.LetDecideTheSoftware);
                    _stringContentsList.Add(AppResources.SecondaryAuthor);
                    _stringContentsList.Add(AppResources.AutoInterpretation);
                    _stringContentsList.Add(AppResources.QualityCheck);
                    _stringContentsList.Add(AppResources.BestTrialsCalc);
                    _stringContentsList.Add(AppResources.TheoricalSpirometyValue);
                    // Adds the localized name of every predicted-values provider, so provider
                    // names also find the Interpretation section.
                    EnumsLists.PredictedValuesProviderList.ForEach(item => _stringContentsList.Add(item.LocalizedDescription));
                    break;

                case SettingsMenuItem.TEST:

                    _stringContentsList.Add(AppResources.Test);
                    _stringContentsList.Add(AppResources.Turbine);
                    _stringContentsList.Add(AppResources.ChoseTurbineToUse);
                    _stringContentsList.Add(AppResources.Incentive);
                    _stringContentsList.Add(AppResources.ManoeuvringErrors);
                    _stringContentsList.Add(AppResources.ShowManoeuvringErrors);
                    _stringContentsList.Add(BradeRio.Properties.EnumResources.TurbineType_Reusable);
                    _stringContentsList.Add(BradeRio.Properties.EnumResources.TurbineType_Disposable);
                    break;

                case SettingsMenuItem.PRIVACY:

                    _stringContentsList.Add(AppResources.Privacy);
                    _stringContentsList.Add(AppResources.Parameters);
                    _stringContentsList.Add(AppResources.ExportAnonimousVersionPDF);
                    _stringContentsList.Add(AppResources.ExportAnonimousVersionDB);
                    _stringContentsList.Add(AppResources.ExportAnonimousVersionExcl);
                    _stringContentsList.Add(AppResources.PartecipateInPolls);
                    _stringContentsList.Add(AppResources.HideLikes);
                    _stringContentsList.Add(AppResources.PartecipateInImprovementProgram);
                    break;

                case SettingsMenuItem.STANDARD_VALUES:

                    _stringContentsList.Add(AppResources.StandardValues);
                    _stringContentsList.Add(AppResources.MedicalDoctor);
                    _stringContentsList.Add(AppResources.Technician);
                    _stringContentsList.Add(AppResources.EthnicGroup);
                    break;

                case SettingsMenuItem.USERS:

                    _stringContentsList.Add(AppResources.Users);
                    _stringContentsList.Add(ConfigResources.UserName);
                    _stringContentsList.Add(AppResources.PasswordProtection);
                    _stringContentsList.Add(AppResources.ModifyPassword);
                    _stringContentsList.Add(AppResources.AddUser);
                    _stringContentsList.Add(AppResources.Users);
                    break;
            }

            // Returns a copy, so the next call's Clear on the shared buffer leaves this array
            // untouched.
            return _stringContentsList.ToArray();
        }
    }
}
