/*
 * Screen view models derive from this base: construction subscribes the listed DesertEvent values
 * with the shared notification center, view unload removes them and view load adds them back, with
 * a flag making repeat loads or unloads no-ops. The generic form also holds the wrapped model.
 */
using System.Runtime.CompilerServices;
using BradeRio;
using DrataRa.Enums;
using DrataRa.Interfaces;
using ValneviaUtilities.ViewModels;

namespace DrataRa.ViewModels;

public abstract class DesertViewModel<TModel> : DesertViewModel
	where TModel : BaseModel
{
	protected DesertViewModel(TModel model, params DesertEvent[] subscribedEvents) : base(subscribedEvents) => Model = model;
	public TModel Model { get; }
}

/// <summary>Base of the screens' view models: listens to the given application events while its view is loaded.</summary>
public abstract class DesertViewModel : BaseViewModel, IBaseViewModel, IApplicationEventResponder<DesertEvent>
{
	private readonly DesertEvent[] _subscribedEvents;
	private bool _subscribed;

	protected DesertViewModel(params DesertEvent[] subscribedEvents)
	{
		// A null params array becomes empty, so the subscribe and unsubscribe loops run zero
		// times.
		_subscribedEvents = subscribedEvents ?? [];
		Subscribe();
	}

	public int Id { get; set; }

	public new void NotifyPropertyChanged([CallerMemberName] string propertyName = null) => base.NotifyPropertyChanged(propertyName);

	/// <summary>
	/// Default ignores events; subclasses override it to react to the events they listed.
	/// </summary>
	public virtual void OnEventChanged(DesertEvent appEvent, object parameter) { }

	public virtual void OnViewLoaded() => Subscribe();

	public virtual void OnViewUnloaded()
	{
		if (!_subscribed) return;
		foreach (var appEvent in _subscribedEvents)
			AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(appEvent, this);
		_subscribed = false;
	}

	private void Subscribe()
	{
		if (_subscribed) return;
		foreach (var appEvent in _subscribedEvents)
			AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(appEvent, this);
		_subscribed = true;
	}
}
