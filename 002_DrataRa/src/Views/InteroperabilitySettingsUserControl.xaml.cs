/*
 * Shows the interoperability settings bound to a new InteroperabilitySettingsViewModel. It
 * publishes RevertButtonsChanges with false during construction, before the control is loaded.
 */
using DrataRa.Enums;
using DrataRa.ViewModels.Settings.Content;

namespace DrataRa.Views;

public partial class InteroperabilitySettingsUserControl : DesertUserControl
{
    public InteroperabilitySettingsUserControl()
    {
        InitializeComponent();

        DataContext = new InteroperabilitySettingsViewModel();
        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.RevertButtonsChanges, false);
    }
}
