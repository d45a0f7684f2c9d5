/*
 * Keeps the in-app notification list for software updates, manual and firmware downloads and
 * second-opinion requests, and stores its changes in the background. Application events and the
 * periodic second-opinion poll build a model and an item view model. Each item is inserted at the
 * top of the UI list on the main thread, an ADD is queued for storage, and a desktop toast is
 * shown; read or removed items queue a REMOVE of their IDs. A dedicated thread shares the
 * concurrent queue, the wait handle and the volatile flags with these callers. It wakes every five
 * seconds or when signalled, writes queued changes through the unit of work, and about every five
 * minutes refreshes item times and polls second-opinion statuses.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using SyviVia.Enums;
using IxvaNia.V5;
using ValneviaUtilities;
using Notification.Wpf;
using Notification.Wpf.Classes;
using DrataRa.Enums;
using DrataRa.Helper.Utilities;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.SecondOpinion;
using NotificationType = SyviVia.Enums.NotificationType;
using NotificationWpf = Notification.Wpf;

namespace DrataRa.ViewModels;

public class NotificationCenterViewModel : DesertViewModel
{
	/// <summary>
	/// Starts unset. UpdatesAvailable and InterruptNotificationDaemonThread set it to cut the
	/// daemon's five-second wait short. The daemon resets it after each wait and disposes it once
	/// its loop ends.
	/// </summary>
	private readonly EventWaitHandle waitHandle = new ManualResetEvent(false);

	/// <summary>
	/// Filled by UI and event callers and drained only by the daemon thread in
	/// ManageNotificationPersistence, so storage changes are applied in the order they were queued.
	/// </summary>
	private readonly ConcurrentQueue<NotificationQueueElement> notificationQueue = new ConcurrentQueue<NotificationQueueElement>();

	/// <summary>
	/// Set when the application closes; the daemon loop checks it before each pass and before the
	/// periodic second-opinion poll.
	/// </summary>
	private volatile bool _stopped;

	/// <summary>
	/// True when a new notification signalled the handle. The daemon clears it after each wait, so
	/// it is still true after persistence only if an ADD arrived while persistence was running;
	/// that pass then skips the periodic check.
	/// </summary>
	private volatile bool _forcedWakeup;

	/// <summary>
	/// Null until the first poll fills it from storage; after every poll it holds today's date at
	/// midnight, so later polls ask for statuses from the start of the current day.
	/// </summary>
	private DateTime? _lastSecondOpinionStatusRequestDateTime;

	private readonly INotificationCenterUnitOfWork _notificationCenterUnitOfWork;

	private readonly ISecondOpinionService _secondOpinionService;

	/// <summary>
	/// Caches the marker-file lookup so the disk is checked only once per instance.
	/// </summary>
	private bool? _excludeForAutomationTest;

	private bool _notificationCenterVisible;

	private NotificationListItemViewModel _selectedNotification;

	public ObservableCollection<NotificationListItemViewModel> Notifications { get; set; } = new ObservableCollection<NotificationListItemViewModel>();

	/// <summary>
	/// Computed on each read; the code raises its change notification by hand after every insert or
	/// removal.
	/// </summary>
	public bool IsThereAnyNotification => Notifications.Any();

	public bool NotificationCenterVisible
	{
		get
		{
			return _notificationCenterVisible;
		}
		set
		{
			this.ChangeProperty(ref _notificationCenterVisible, value, "NotificationCenterVisible");
		}
	}

	public NotificationListItemViewModel SelectedNotification
	{
		get
		{
			return _selectedNotification;
		}
		set
		{
			// Only an unread item is accepted: it is marked read and its ID is queued for removal
			// from storage, but it stays in the visible list. Null or an already read item leaves
			// the selection unchanged, and no change notification is raised in either case.
			if (value != null && value.IsNew)
			{
				value.IsNew = false;
				RemoveNotification(value);
				_selectedNotification = value;
			}
		}
	}

	public NotificationCenterViewModel(INotificationCenterUnitOfWork notificationCenterUnitOfWork, ISecondOpinionService secondOpinionService)
	{
		_notificationCenterUnitOfWork = notificationCenterUnitOfWork;
		_secondOpinionService = secondOpinionService;
		// Started without awaiting, so stored unread items are appended after the constructor
		// returns, while the subscriptions and the daemon thread are set up straight away. The
		// closing hook registered last is what ends the daemon thread.
		InitializeNotificationList();
		AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.NOTIFICATION_CENTER_ON_OFF, this);
		AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.APPLICATION_KEYDOWN, this);
		AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.REMOVE_NOTIFICATION, this);
		AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.SOFTWARE_UPDATES_DOWNLOADED, this);
		AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.NEW_SOFTWARE_UPDATES, this);
		AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.SOFTWARE_UPDATES_NOT_ENOUGH_SPACE, this);
		AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.SOFTWARE_UPDATE_DOWNLOADING_ERROR, this);
		AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.NEW_FTP_MANUAL_AVAILABLE, this);
		AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.NEW_FTP_FIRMWARE_AVAILABLE, this);
		StartNotificationDaemonThread();
		ApplicationNotificationCenter.AddOnApplicationClosingAsyncTask(InterruptNotificationDaemonThread);
	}

	public override async void OnEventChanged(DesertEvent appEvent, object parameter)
	{
		base.OnEventChanged(appEvent, parameter);
		switch (appEvent)
		{
		case DesertEvent.NOTIFICATION_CENTER_ON_OFF:
		{
			// The parameter must be a bool; nothing happens when it matches the current state, so
			// repeated open or close events don't open a second popup.
			bool visible = (bool)parameter;
			if (NotificationCenterVisible != visible)
			{
				NotificationCenterVisible = visible;
				if (NotificationCenterVisible)
				{
					// Opening shows a general popup and raises NOTIFICATION_CENTER_LOST_FOCUS with
					// true; closing only closes the popup.
					PopupUtility.ShowNewPopup(null, PopupType.GENERAL_POPUP);
					AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.NOTIFICATION_CENTER_LOST_FOCUS, true);
				}
				else
				{
					PopupUtility.ClosePopup(false);
				}
			}
			break;
		}
		case DesertEvent.APPLICATION_KEYDOWN:
			// Escape closes the center only while it is visible; other keys and a null parameter
			// are ignored.
			if (NotificationCenterVisible && parameter != null && (parameter as KeyEventArgs).Key == Key.Escape)
			{
				NotificationCenterVisible = false;
				PopupUtility.ClosePopup(false);
			}
			break;
		case DesertEvent.REMOVE_NOTIFICATION:
			if (parameter != null)
			{
				NotificationListItemViewModel notification = parameter as NotificationListItemViewModel;
				// Raised by an item's own commands; the item leaves the visible list and its ID is
				// queued for removal from storage.
				RemoveNotification(notification, removeFromList: true);
			}
			break;
		case DesertEvent.SOFTWARE_UPDATES_DOWNLOADED:
			// Update events carry no linked object, so these notifications get linked ID 0.
			await CreateAndAddNotification(NotificationType.SoftwareUpdateAlreadyDownloaded);
			break;
		case DesertEvent.NEW_SOFTWARE_UPDATES:
			await CreateAndAddNotification(NotificationType.SoftwareUpdateReadyToBeDownloaded);
			break;
		case DesertEvent.SOFTWARE_UPDATES_NOT_ENOUGH_SPACE:
			await CreateAndAddNotification(NotificationType.SoftwareUpdateNoDiskSpaceAvailable);
			break;
		case DesertEvent.SOFTWARE_UPDATE_DOWNLOADING_ERROR:
			await CreateAndAddNotification(NotificationType.SoftwareUpdateDownloadFailed);
			break;
		case DesertEvent.NEW_FTP_MANUAL_AVAILABLE:
			// The parameter is expected to be a NotificationsResponse; anything else leaves the
			// description empty and the linked ID 0.
			await CreateAndAddNotification(NotificationType.ManualAvailableForDownload, parameter);
			break;
		case DesertEvent.NEW_FTP_FIRMWARE_AVAILABLE:
			await CreateAndAddNotification(NotificationType.FirmwareAvailableForDownload, parameter);
			break;
		}
	}

	private Task InterruptNotificationDaemonThread()
	{
		// The flag is set before signalling so the woken loop sees it and exits instead of waiting
		// again. Returning a completed task lets closing go on without waiting for the thread.
		_stopped = true;
		Application.Current.Dispatcher.Invoke(() => waitHandle?.Set());
		return Task.CompletedTask;
	}

	/// <summary>
	/// A new command is built on each read. Every item is marked read and all IDs go into one
	/// REMOVE element for storage, but the items stay in the visible list; the copy gives the List
	/// the overload takes.
	/// </summary>
	public SimpleCommand MarkAllAsReadCommand => new SimpleCommand(delegate
	{
		foreach (NotificationListItemViewModel notification in Notifications)
		{
			notification.IsNew = false;
		}
		RemoveNotification(new List<NotificationListItemViewModel>(Notifications));
	});

	/// <summary>
	/// Action for SoftwareUpdateAlreadyDownloaded items: installs the updates already downloaded.
	/// </summary>
	private void SoftwareUpdateNotificationAction(int linkedObjectId)
	{
		StartupCheckUtility.InstallDownloadedUpdates();
	}

	/// <summary>
	/// Action for SoftwareUpdateReadyToBeDownloaded items: opens the check-for-updates view.
	/// </summary>
	private void SoftwareUpdateAvailableForDownloadAction(int linkedObjectId)
	{
		StartupCheckUtility.LaunchCheckForUpdatesView();
	}

	/// <summary>
	/// Action for SecondOpinionAvailable items, where linkedObjectId is the stored second opinion's
	/// ID. It loads that record, then its session, and opens the session details screen; if no
	/// record exists nothing opens. Both units of work are disposed when done.
	/// </summary>
	private async void SecondOpinionOpenRelativeSession(int linkedObjectId)
	{
		ISecondOpinionUnitOfWork secondOpinionUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISecondOpinionUnitOfWork>();
		try
		{
			SyviVia.AdditionalModels.SecondOpinion secondOpinionById = await secondOpinionUnitOfWork.GetById<SyviVia.AdditionalModels.SecondOpinion>(linkedObjectId);
			if (secondOpinionById == null)
			{
				return;
			}
			using ISessionUnitOfWork sessionUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISessionUnitOfWork>();
			BradeRio.Session byId = await sessionUnitOfWork.GetById<BradeRio.Session>(secondOpinionById.SessionId);
			SessionLoadUtility.LoadSessionDetailsScreen(byId);
		}
		finally
		{
			if (secondOpinionUnitOfWork != null)
			{
				((IDisposable)secondOpinionUnitOfWork).Dispose();
			}
		}
	}

	private void AddNotification(NotificationListItemViewModel notificationViewModel)
	{
		// The insert runs on the main thread at index 0, so the newest item comes first. The
		// queued ADD is followed by a wakeup, so storage is written without waiting out the
		// five-second period.
		AsyncUtility.DoOnMainThread(delegate
		{
			Notifications.Insert(0, notificationViewModel);
			NotifyPropertyChanged("IsThereAnyNotification");
			AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.NEW_NOTIFICATION_RECEIVED, null);
		});
		NotificationQueueElement item = new NotificationQueueElement(NotificationOperation.ADD, notificationViewModel.Model);
		notificationQueue.Enqueue(item);
		UpdatesAvailable();
	}

	private void RemoveNotification(NotificationListItemViewModel notificationViewModel, bool removeFromList = false)
	{
		RemoveNotification(new List<NotificationListItemViewModel> { notificationViewModel }, removeFromList);
	}

	private void RemoveNotification(List<NotificationListItemViewModel> notificationViewModelList, bool removeFromList = false)
	{
		// With removeFromList the items leave the visible list on the main thread and stop
		// receiving CHECK_NOTIFICATIONS. In every case their IDs are queued together as a single
		// REMOVE element for storage.
		if (removeFromList)
		{
			notificationViewModelList.ForEach(delegate(NotificationListItemViewModel nvm)
			{
				AsyncUtility.DoOnMainThread(delegate
				{
					Notifications.Remove(nvm);
					AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.CHECK_NOTIFICATIONS, nvm);
					NotifyPropertyChanged("IsThereAnyNotification");
				});
			});
		}
		List<int> notificationIds = notificationViewModelList.Select((NotificationListItemViewModel nvm) => nvm.Model.Id).ToList();
		NotificationQueueElement item = new NotificationQueueElement(NotificationOperation.REMOVE, notificationIds);
		notificationQueue.Enqueue(item);
	}

	/// <summary>
	/// Builds the stored model without touching the list. The title depends only on the family:
	/// second opinion, manuals and firmwares, or otherwise the update title. The description and
	/// linked ID come from linkedObject, which must match the family; a mismatch leaves the
	/// description empty and the ID 0.
	/// </summary>
	private static async Task<SyviVia.AdditionalModels.Notification> CreateNotification(NotificationType notificationType, object linkedObject)
	{
		int linkedObjectId = 0;
		LinkedObjectType linkedObjectType = notificationType.GetLinkedObjectType();
		NotificationFamily notificationFamily = notificationType.GetNotificationFamily();
		string title = ((notificationFamily == NotificationFamily.SecondOpinion) ? AppResources3.SOTeleexpertise : ((notificationFamily == NotificationFamily.ManualsAndFirmwares) ? AppResources4.NewFileAvailable : AppResources3.VALNEVIASpiroUpdate));
		string description = string.Empty;
		if (notificationFamily == NotificationFamily.SoftwareUpdate)
		{
			description = notificationType switch
			{
				NotificationType.SoftwareUpdateAlreadyDownloaded => AppResources2.UpdateDownloadCompleted, 
				NotificationType.SoftwareUpdateReadyToBeDownloaded => AppResources2.NewWebUpdatesAreAvailable, 
				NotificationType.SoftwareUpdateNoDiskSpaceAvailable => AppResources2.NoEnoughSpaceToDownloadUpdates, 
				NotificationType.SoftwareUpdateDownloadFailed => AppResources2.UpdateDownloadingError, 
				_ => string.Empty, 
			};
		}
		else if (notificationFamily == NotificationFamily.SecondOpinion)
		{
			if (linkedObject is SyviVia.AdditionalModels.SecondOpinion secondOpinion)
			{
				// Reads the session so the text names its patient and the new status. The linked
				// ID becomes the second opinion's ID, which SecondOpinionOpenRelativeSession later
				// receives.
				BradeRio.Session byId = await DrataRaDependencyInjector.Instance.Resolve<ISessionUnitOfWork>().GetById<BradeRio.Session>(secondOpinion.SessionId);
				description = string.Format(AppResources3.SOSecondOpinionStatusTransition, byId.Patient, secondOpinion.Status);
				linkedObjectId = secondOpinion.Id;
			}
		}
		else if (notificationFamily == NotificationFamily.ManualsAndFirmwares && linkedObject is NotificationsResponse notificationsResponse)
		{
			description = notificationType switch
			{
				NotificationType.ManualAvailableForDownload => string.Format(AppResources4.NewManualAvailable, notificationsResponse.Args["text"]), 
				NotificationType.FirmwareAvailableForDownload => string.Format(AppResources4.NewFirmwareAvailable, notificationsResponse.Args["text"]), 
				_ => string.Empty, 
			};
			// The response's Object becomes the linked ID; the "text" key must be present in Args
			// for the description.
			linkedObjectId = notificationsResponse.Object;
		}
		return new SyviVia.AdditionalModels.Notification(title, description, notificationType, linkedObjectId, linkedObjectType);
	}

	private static NotificationListItemViewModel CreateNotificationViewModel(SyviVia.AdditionalModels.Notification notification, Action<int> action = null)
	{
		return new NotificationListItemViewModel(notification)
		{
			NotificationAction = action
		};
	}

	private async Task InitializeNotificationList()
	{
		List<NotificationListItemViewModel> notificationList = await _notificationCenterUnitOfWork.GetAllUnreadNotification();
		// Action delegates are not stored with the models, so they are rebuilt from each type
		// before the items reach the UI thread. Items are appended in the order storage returns
		// them.
		notificationList.ForEach(delegate(NotificationListItemViewModel n)
		{
			n.NotificationAction = GetNotificationAction(n.Model.NotificationType);
		});
		await AsyncUtility.DoOnMainThread(delegate
		{
			notificationList.ForEach(Notifications.Add);
			NotifyPropertyChanged("IsThereAnyNotification");
		});
	}

	private void StartNotificationDaemonThread()
	{
		// Runs on its own thread so the waits stay off the UI thread. The lambda is async, so
		// after its first awaited operation that does not complete at once, the loop continues on
		// pool threads.
		new Thread(async delegate ()
		{
			// Ten-second delay before the first pass.
			Thread.Sleep(10000);
			int notificationUpdatePeriod = 5000;
			int statusCheckPeriod = 300000;
			// 300000 / 5000 = 60, so the periodic work runs after 60 passes, about five minutes
			// without wakeups. Forced wakeups also count as passes and shorten that time.
			int updateIndexThreshold = statusCheckPeriod / notificationUpdatePeriod;
			int currentIndex = 0;
			while (!_stopped)
			{
				// Returns after five seconds or as soon as the handle is signalled; Reset rearms
				// it for the next pass.
				waitHandle.WaitOne(notificationUpdatePeriod);
				waitHandle.Reset();
				_forcedWakeup = false;
				if (notificationQueue.Any())
				{
					await ManageNotificationPersistence();
				}
				// Skipped when a new notification arrived during persistence or closing has begun.
				// The index then keeps growing, so the check runs on the next pass that allows it.
				if (!_forcedWakeup && !_stopped && currentIndex >= updateIndexThreshold)
				{
					currentIndex = 0;
					// Items refresh their ArrivalTime on this event.
					AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.CHECK_NOTIFICATIONS, null);
					await ManageSecondOpinionStatusUpdates();
				}
				currentIndex++;
			}
			// Disposed by the thread that waits on it, only after the loop has ended.
			waitHandle.Dispose();
		}).Start();
	}

	private void UpdatesAvailable()
	{
		_forcedWakeup = true;
		waitHandle?.Set();
	}

	private async Task CreateAndAddNotification(NotificationType notificationType, object linkedObject = null)
	{
		// Used by the event handlers and by the second-opinion poll. The toast is posted to the
		// main thread without waiting, with the item's description as its message.
		SyviVia.AdditionalModels.Notification notification = await CreateNotification(notificationType, linkedObject);
		Action<int> notificationAction = GetNotificationAction(notificationType);
		NotificationListItemViewModel notificationViewModel = CreateNotificationViewModel(notification, notificationAction);
		AddNotification(notificationViewModel);
		_ = AsyncUtility.DoOnMainThread(() => CreateWindowsNotifications(notificationViewModel.Description, false));
	}

	public void CreateWindowsNotifications(string message, bool isError, string image = null)
	{
		// A marker file next to the executable suppresses every toast.
		if (ExcludeForAutomationTest())
		{
			return;
		}
		SolidColorBrush userInterfaceColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF444444");
		SolidColorBrush titleTextColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFF5F5F5");
		// Title and icon come from the main window when one exists.
		Window mainWindow = Application.Current.MainWindow;
		// image is a resource key looked up in the application resources; without one the toast
		// has no image. The toast closes on click and is shown for five seconds.
		NotificationContent content = new NotificationContent
		{
			Title = mainWindow?.Title,
			Message = message,
			Type = (isError ? NotificationWpf.NotificationType.Error : NotificationWpf.NotificationType.None),
			Image = ((image != null) ? new NotificationImage
			{
				Source = (ImageSource)Application.Current.TryFindResource(image),
				Position = ImagePosition.Left
			} : null),
			CloseOnClick = true,
			LeftButtonAction = null,
			LeftButtonContent = Notification.Wpf.Constants.NotificationConstants.DefaultLeftButtonContent,
			RightButtonAction = null,
			RightButtonContent = Notification.Wpf.Constants.NotificationConstants.DefaultRightButtonContent,
			Background = userInterfaceColor,
			Foreground = titleTextColor,
			Icon = mainWindow?.Icon,
			MessageTextSettings = null,
			TitleTextSettings = null,
			RowsCount = 3u,
			TrimType = NotificationTextTrimType.NoTrim
		};
		// Any exception from showing the toast is caught and dropped, so the notification stays in
		// the list even when no toast appears.
		try
		{
			new NotificationManager(null).Show(content, "", TimeSpan.FromSeconds(5.0));
		}
		catch
		{
		}
	}

	private bool ExcludeForAutomationTest()
	{
		if (!_excludeForAutomationTest.HasValue)
		{
			// Looks for the file in the folder of the running executable.
			string path = Path.Combine(Path.GetDirectoryName(Environment.ProcessPath), "ValneviaSpiro.excl");
			_excludeForAutomationTest = File.Exists(path);
		}
		return _excludeForAutomationTest.Value;
	}

	/// <summary>
	/// Only these three types get an action; for every other type the item's NotificationCommand
	/// does nothing.
	/// </summary>
	private Action<int> GetNotificationAction(NotificationType notificationType)
	{
		return notificationType switch
		{
			NotificationType.SoftwareUpdateAlreadyDownloaded => SoftwareUpdateNotificationAction, 
			NotificationType.SoftwareUpdateReadyToBeDownloaded => SoftwareUpdateAvailableForDownloadAction, 
			NotificationType.SecondOpinionAvailable => SecondOpinionOpenRelativeSession, 
			_ => null, 
		};
	}

	/// <summary>
	/// Drains everything queued, including elements added while it runs, with one storage call per
	/// element in queue order. An ADD followed by a REMOVE of the same item therefore reaches
	/// storage in that order. An ADD without a model is skipped.
	/// </summary>
	private async Task ManageNotificationPersistence()
	{
		NotificationQueueElement notificationElement;
		while (notificationQueue.TryDequeue(out notificationElement))
		{
			switch (notificationElement.Operation)
			{
			case NotificationOperation.ADD:
				if (notificationElement.Notification != null)
				{
					await _notificationCenterUnitOfWork.SaveNotification(notificationElement.Notification);
				}
				break;
			case NotificationOperation.REMOVE:
				await _notificationCenterUnitOfWork.RemoveNotification(notificationElement.NotificationsIds);
				break;
			}
		}
	}

	/// <summary>
	/// Asks the service for statuses since a given day, updates each stored second opinion whose
	/// status changed, and replaces its notification. Nothing happens when the connection status is
	/// not 0 or no list comes back; entries whose Id is not an integer are skipped.
	/// </summary>
	private async Task ManageSecondOpinionStatusUpdates()
	{
		using ISecondOpinionUnitOfWork secondOpinionUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISecondOpinionUnitOfWork>();
		DateTime lastSecondOpinionStatusCheckDateTime = (await SetupLastSecondOpinionStatusCheckDateTime(secondOpinionUnitOfWork)).Date;
		// Recorded before the request, so the next poll asks from today's date even when this
		// request fails.
		_lastSecondOpinionStatusRequestDateTime = DateTime.Now.Date;
		var (sessionStatuses, secondOpinionConnectionStatus) = await _secondOpinionService.GetAllSessionStatus(lastSecondOpinionStatusCheckDateTime);
		if (secondOpinionConnectionStatus != 0 || sessionStatuses == null)
		{
			return;
		}
		foreach (SecondOpinionSessionStatus soRequest in sessionStatuses)
		{
			if (!int.TryParse(soRequest.Id, out var requestId))
			{
				continue;
			}
			SyviVia.AdditionalModels.SecondOpinion savedSecondOpinion = await secondOpinionUnitOfWork.GetSecondOpinionByRequestId(requestId);
			// Only a known record with a new status is touched; receiving the same status again
			// creates no notification.
			if (savedSecondOpinion != null && savedSecondOpinion.Status != soRequest.Status)
			{
				savedSecondOpinion.Status = soRequest.Status;
				savedSecondOpinion.SecondOpinionText = soRequest.Diagnostic;
				savedSecondOpinion.LastStateTransitionDate = DateTime.Now;
				await secondOpinionUnitOfWork.SaveSecondOpinion(savedSecondOpinion);
				NotificationListItemViewModel notificationListItemViewModel = null;
				// The UI-bound collection is searched on the main thread. An earlier notification
				// for the same second opinion is removed from the list and storage, so the new one
				// replaces it.
				await AsyncUtility.DoOnMainThread(delegate
				{
					notificationListItemViewModel = Notifications.FirstOrDefault((NotificationListItemViewModel n) => n.Model.LinkedObjectId == savedSecondOpinion.Id && n.Model.LinkedObjectType == LinkedObjectType.SecondOpinion);
				});
				if (notificationListItemViewModel != null)
				{
					RemoveNotification(notificationListItemViewModel, removeFromList: true);
				}
				// Treated gives SecondOpinionAvailable, the only type with an action that opens
				// the session; any other status gives a plain state-transition item.
				NotificationType notificationType = ((savedSecondOpinion.Status != SecondOpinionRequestStatus.Treated) ? NotificationType.SecondOpinionStateTransition : NotificationType.SecondOpinionAvailable);
				await CreateAndAddNotification(notificationType, savedSecondOpinion);
			}
		}
	}

	/// <summary>
	/// The first call reads the time of the last not-treated transition from storage and caches it.
	/// Example: with a stored time of 15:30 three days ago, the first poll asks from midnight of
	/// that day. ManageSecondOpinionStatusUpdates then overwrites the cache with today's date, so
	/// following polls ask from midnight today.
	/// </summary>
	private async Task<DateTime> SetupLastSecondOpinionStatusCheckDateTime(ISecondOpinionUnitOfWork secondOpinionUnitOfWork)
	{
		DateTime dateTime;
		if (!_lastSecondOpinionStatusRequestDateTime.HasValue)
		{
			dateTime = await secondOpinionUnitOfWork.GetLastNotTreatedSecondOpinionStatusTransitionTime();
			_lastSecondOpinionStatusRequestDateTime = dateTime;
		}
		return _lastSecondOpinionStatusRequestDateTime.Value.Date;
	}

	/// <summary>
	/// One pending storage change. ADD elements carry the model and keep the empty ID list; REMOVE
	/// elements carry the IDs and no model.
	/// </summary>
	private sealed class NotificationQueueElement
	{
		public List<int> NotificationsIds { get; init; } = new List<int>();

		public NotificationOperation Operation { get; set; }

		public SyviVia.AdditionalModels.Notification Notification { get; set; }

		public NotificationQueueElement(NotificationOperation operation, SyviVia.AdditionalModels.Notification notification)
		{
			Operation = operation;
			Notification = notification;
		}

		public NotificationQueueElement(NotificationOperation operation, List<int> notificationsIds)
		{
			Operation = operation;
			NotificationsIds = notificationsIds;
		}
	}

	private enum NotificationOperation
	{
		ADD,
		REMOVE
	}
}
