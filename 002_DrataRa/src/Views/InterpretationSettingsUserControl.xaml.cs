/*
 * Shows the interpretation settings bound to a new InterpretationSettingsViewModel. Like the
 * interoperability panel, it publishes RevertButtonsChanges with false in the constructor, not on
 * Loaded.
 */
using DrataRa.Enums;
using DrataRa.ViewModels.Settings.Content;

namespace DrataRa.Views;

public partial class InterpretationSettingsUserControl : DesertUserControl
{
    public InterpretationSettingsUserControl()
    {
        InitializeComponent();

        DataContext = new InterpretationSettingsViewModel();
        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.RevertButtonsChanges, false);
    }
}
