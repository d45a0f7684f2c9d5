/*
 * Wraps one stored notification for display, giving its title, description, a relative arrival
 * time and the label for its action button. Each item subscribes to CHECK_NOTIFICATIONS when
 * created, so the center's periodic check refreshes its arrival time. Its commands raise
 * REMOVE_NOTIFICATION so the center drops it from the list and storage, and they end that
 * subscription.
 */
using System;
using SyviVia.Enums;
using DrataRa.Enums;
using DrataRa.Properties;

namespace DrataRa.ViewModels;

public class NotificationListItemViewModel : DesertViewModel<SyviVia.AdditionalModels.Notification>
{
	private readonly DateTime _creationDate;

	private bool _isNew = true;

	public string Title => base.Model.Title;

	public string Description => base.Model.Description;

	public string ArrivalTime
	{
		get
		{
			// Measured from the stored creation date on each read. Under 24 hours gives the time,
			// prefixed with the yesterday text when the date differs, as for 23:00 read at 09:00
			// the next day. From 1 to 2 days gives "1" and the day-ago text; 3.5 days gives "3"
			// and the days-ago text. From 7 to 14 days gives one week ago; anything older gives
			// more than one week ago.
			TimeSpan timeSpan = DateTime.Now - _creationDate;
			string result;
			if (timeSpan.TotalDays < 1.0)
			{
				result = ((DateTime.Today - _creationDate.Date).Days == 0 ? _creationDate.ToShortTimeString() : $"{AppResources3.Yesterday} {_creationDate.ToShortTimeString()}");
			}
			else if (timeSpan.TotalDays >= 1.0 && timeSpan.TotalDays < 2.0)
			{
				result = $"{timeSpan.Days} {AppResources3.DayAgo}";
			}
			else if (timeSpan.TotalDays >= 1.0 && timeSpan.TotalDays < 7.0)
			{
				result = $"{timeSpan.Days} {AppResources3.DaysAgo}";
			}
			else if (timeSpan.TotalDays >= 1.0 && timeSpan.TotalDays < 14.0)
			{
				result = AppResources3.OneWeekAgo;
			}
			else
			{
				result = AppResources3.MoreThanOneWeekAgo;
			}
			return result;
		}
	}

	public bool IsNew
	{
		get
		{
			return _isNew;
		}
		set
		{
			this.ChangeProperty(ref _isNew, value, "IsNew");
		}
	}

	public string CommandName
	{
		get
		{
			return base.Model.NotificationType switch
			{
				NotificationType.SoftwareUpdateAlreadyDownloaded => AppResources3.Install, 
				NotificationType.SoftwareUpdateReadyToBeDownloaded => AppResources3.Verify, 
				_ => AppResources3.Display, 
			};
		}
	}

	public Action<int> NotificationAction { get; set; }

	/// <summary>
	/// Does nothing without an action. Otherwise it closes the center, has the item removed, and
	/// then calls the action with the linked ID.
	/// </summary>
	public SimpleCommand NotificationCommand => new SimpleCommand(delegate
	{
		if (NotificationAction != null)
		{
			AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.NOTIFICATION_CENTER_ON_OFF, false);
			AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.REMOVE_NOTIFICATION, this);
			AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.CHECK_NOTIFICATIONS, this);
			NotificationAction(base.Model.LinkedObjectId);
		}
	});

	public SimpleCommand RemoveNotificationCommand => new SimpleCommand(delegate
	{
		AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.REMOVE_NOTIFICATION, this);
		AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.CHECK_NOTIFICATIONS, this);
	});

	public NotificationListItemViewModel(SyviVia.AdditionalModels.Notification notification)
		: base(notification)
	{
		_creationDate = notification.CreationDate;
		// Lasts until one of the commands or the center's removal ends it.
		AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.CHECK_NOTIFICATIONS, this);
	}

	public override void OnEventChanged(DesertEvent appEvent, object parameter)
	{
		base.OnEventChanged(appEvent, parameter);
		if (appEvent == DesertEvent.CHECK_NOTIFICATIONS)
		{
			NotifyPropertyChanged("ArrivalTime");
		}
	}
}
