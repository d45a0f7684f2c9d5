/*
 * Shows the cloud service panel, setting no DataContext here, and publishes RevertButtonsChanges
 * with false each time it loads.
 */
using DrataRa.Enums;

namespace DrataRa.Views;

public partial class VALNEVIACloudServiceUserControl : DesertUserControl
{
    public VALNEVIACloudServiceUserControl()
    {
        InitializeComponent();
        Loaded += (_, _) => AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.RevertButtonsChanges, false);
    }
}
