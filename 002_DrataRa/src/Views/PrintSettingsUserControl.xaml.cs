/*
 * Code-behind for print settings. It sets a new PrintSettingsViewModel as DataContext and
 * publishes the ModifiedField event with false on construction. Each of the three header text
 * boxes writes its own setting key when it loses focus. An empty box resets that setting to its
 * default, and any other text is stored as typed.
 */
using System.Windows;
using System.Windows.Controls;
using DrataRa.ViewModels.Settings.Content;

namespace DrataRa.Views
{

    public partial class PrintSettingsUserControl : DesertUserControl
    {

        public PrintSettingsUserControl()
        {
            InitializeComponent();

            this.DataContext = new PrintSettingsViewModel();

            //Todos los inputs tienen ese cambio
            AppEventsNotificationCenter<DrataRa.Enums.DesertEvent>.NotifyEventChanged(Enums.DesertEvent.ModifiedField, false);
        }


        private void txtHeader1_LostFocus(object sender, RoutedEventArgs e)
        {
            // Only an exactly empty string resets the setting, so text made of spaces is saved as
            // it is. The other two header handlers follow the same rule with their own keys.
            if ((sender as TextBox).Text == "")
            {
                Helpers.Services.SettingService.ResetSettingToDefault(SyviVia.Enums.SettingKey.DEFAULT_PRINTOUT_HEADER_1);
            }
            else
            {
                Helpers.Services.SettingService.UpdateSettingAsync(SyviVia.Enums.SettingKey.DEFAULT_PRINTOUT_HEADER_1,true,(sender as TextBox).Text);
            }
           
        }

        private void txtHeader2_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((sender as TextBox).Text == "")
            {
                Helpers.Services.SettingService.ResetSettingToDefault(SyviVia.Enums.SettingKey.DEFAULT_PRINTOUT_HEADER_2);
            }
            else
            {
                Helpers.Services.SettingService.UpdateSettingAsync(SyviVia.Enums.SettingKey.DEFAULT_PRINTOUT_HEADER_2, true, (sender as TextBox).Text);
            }
           
        }

        private void txtHeader3_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((sender as TextBox).Text == "")
            {
                Helpers.Services.SettingService.ResetSettingToDefault(SyviVia.Enums.SettingKey.DEFAULT_PRINTOUT_HEADER_3);
            }
            else
            {
                Helpers.Services.SettingService.UpdateSettingAsync(SyviVia.Enums.SettingKey.DEFAULT_PRINTOUT_HEADER_3, true, (sender as TextBox).Text);
            }
           
        }
    }
}
