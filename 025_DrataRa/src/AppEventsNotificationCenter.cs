/*
 * Routes enum-keyed application events to responders through one lazily built static table per
 * enum type; notifying calls that event's responders in subscription order, passing the optional
 * payload.
 */
using BradeRio.Utilities;

namespace DrataRa;

public static class AppEventsNotificationCenter <TEvent> where TEvent : struct, Enum
{
	private static Dictionary<TEvent, List<IApplicationEventResponder<TEvent>>> _eventDictionary;

	private static Dictionary<TEvent, List<IApplicationEventResponder<TEvent>>> EventDictionary
	{
		get
		{
			if (_eventDictionary is null)
			{
				_eventDictionary = [];
				// Each declared enum value gets an empty list up front, so subscribe, unsubscribe
				// and notify find a list without extra checks.
				foreach (var item in EnumUtility<TEvent>.GetEnumerable())
					_eventDictionary[item] = [];
			}
			return _eventDictionary;
		}
	}

	public static void SubscribeToEvent(TEvent appEvent, IApplicationEventResponder<TEvent> responder) => EventDictionary[appEvent].Add(responder);
	public static void UnsubscribeToEvent(TEvent appEvent, IApplicationEventResponder<TEvent> responder) => EventDictionary[appEvent].Remove(responder);

	public static void NotifyEventChanged(TEvent appEvent, object obj = null) => EventDictionary[appEvent].ForEach(r => r.OnEventChanged(appEvent, obj));
}
