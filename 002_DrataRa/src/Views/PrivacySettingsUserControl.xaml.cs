/*
 * Code-behind for privacy settings: it sets a new PrivacySettingsViewModel as DataContext and
 * publishes the ModifiedField event with false on construction.
 */
using DrataRa.ViewModels.Settings.Content;

namespace DrataRa.Views
{
    public partial class PrivacySettingsUserControl : DesertUserControl
    {
        public PrivacySettingsUserControl()
        {
            InitializeComponent();

            this.DataContext = new PrivacySettingsViewModel();

            //Todos los inputs tienen ese cambio
            AppEventsNotificationCenter<DrataRa.Enums.DesertEvent>.NotifyEventChanged(Enums.DesertEvent.ModifiedField, false);
        }
    }
}
