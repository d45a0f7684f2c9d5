/*
 * Shows the notification list bound to an injected view model, and jumps back to the first item
 * when the ScrollTopNotificationCenter event arrives with true.
 */
using System.Windows.Controls;
using DrataRa.Enums;
using DrataRa.ViewModels;

namespace DrataRa.Views;

public partial class NotificationCenterUserControl : DesertUserControl
{
    public NotificationCenterUserControl()
    {
        InitializeComponent();
        base.DataContext = DrataRaDependencyInjector.Instance.Resolve<NotificationCenterViewModel>();
        AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ScrollTopNotificationCenter, this);
    }

    public override void OnEventChanged(DesertEvent appEvent, object parameter)
    {
        base.OnEventChanged(appEvent, parameter);
        // The parameter is cast to bool, so this event must carry a bool; the count check avoids
        // indexing an empty list.
        if (appEvent == DesertEvent.ScrollTopNotificationCenter && (bool)parameter && notificationListView.Items.Count > 0)
        {
            notificationListView.ScrollIntoView(notificationListView.Items[0]);
        }
    }
}
