// Base of the program's user controls: listens to the given application events while loaded, tells its view model
// (a DesertViewModel) when the view is loaded and unloaded, and hands left clicks to OnLeftClick.
using System.Windows.Controls;
using System.Windows.Input;
using DrataRa.Enums;
using DrataRa.ViewModels;

namespace DrataRa.Views;

public class DesertUserControl : UserControl, IApplicationEventResponder<DesertEvent>
{
    private readonly DesertEvent[] _subscribedEvents;
    private bool _subscribed;

    // for XAML: a root element with x:Name needs a parameterless constructor
    public DesertUserControl() : this([]) { }

    public DesertUserControl(params DesertEvent[] subscribedEvents)
    {
        _subscribedEvents = subscribedEvents ?? [];
        Subscribe();
        Loaded += (_, _) => OnViewLoaded();
        Unloaded += (_, _) => OnViewUnloaded();
        MouseLeftButtonUp += (sender, e) => OnLeftClick(sender, e);
    }

    public virtual void OnEventChanged(DesertEvent appEvent, object parameter) { }

    protected virtual void OnViewLoaded()
    {
        Subscribe();
        (DataContext as DesertViewModel)?.OnViewLoaded();
    }

    protected virtual void OnViewUnloaded()
    {
        if (_subscribed)
        {
            foreach (var appEvent in _subscribedEvents)
                AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(appEvent, this);
            _subscribed = false;
        }
        (DataContext as DesertViewModel)?.OnViewUnloaded();
    }

    protected virtual void OnLeftClick(object sender, MouseButtonEventArgs mouseButtonEventArgs) { }

    private void Subscribe()
    {
        if (_subscribed) return;
        foreach (var appEvent in _subscribedEvents)
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(appEvent, this);
        _subscribed = true;
    }
}
