/*
 * Main menu view. Its view model comes from the dependency injector, and its more-options button
 * opens the main window's context menu.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DrataRa.ViewModels;
using BradeRio;
using DrataRa.Models;
using DrataRa.Helpers.Services;

namespace DrataRa.Views
{
    public partial class MainMenuUserControl : DesertUserControl
    {
        #region #constructor
        public MainMenuUserControl()
        {
            // The DataContext is set before InitializeComponent, so bindings find it as soon as
            // the XAML is loaded.
            this.DataContext = DrataRaDependencyInjector.Instance.Resolve<MainMenuViewModel>();
            InitializeComponent();
        }

        #endregion

        private void MoreOptionsButtonClick(object sender, MouseButtonEventArgs e)
        {
            // The change-account entry is shown only when the password-protected mode setting is
            // true. If the setting is missing, the default of false keeps it collapsed.
            MainWindow.Instance.ValneviaMainContextMenu.ChangeAccountBorder.Visibility = SettingService.GetBoolean(SyviVia.Enums.SettingKey.Is_Password_Protected_Mode_Active, false) ? Visibility.Visible : Visibility.Collapsed;
            MainWindow.Instance.ValneviaMainContextMenu.ShowMenu();
        }


    }
}
