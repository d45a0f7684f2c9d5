/*
 * View model for MVV trial results that also listens for result-status events. It reports itself
 * enabled only when the session is not a post session.
 */
using BradeRio;
using DrataRa.Enums;

namespace DrataRa.ViewModels;

public class MvvResultsViewModel : BaseSpirometryResultsViewModel
{
    public bool IsEnabledInCurrentSwVersion => !IsPostSession;

    public MvvResultsViewModel(SessionSpiro session) : base(session, TrialTypeCode.MVV)
    {
        AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ResultStatusChanged, this);
    }

    /// <summary>
    /// The base subscriptions are removed first, then the extra subscription added in the
    /// constructor.
    /// </summary>
    internal override void UnsubscribeFromEvents()
    {
        base.UnsubscribeFromEvents();
        AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.ResultStatusChanged, this);
    }

    public override void OnEventChanged(DesertEvent appEvent, object parameter)
    {
        base.OnEventChanged(appEvent, parameter);
    }
}
