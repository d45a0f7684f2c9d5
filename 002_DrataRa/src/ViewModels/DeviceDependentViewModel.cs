/*
 * Keeps a view model's copy of the connected device in step with device connect and disconnect
 * events, and exposes connection state and device info as bindable properties. The device is first
 * taken from the shared MainUserControlViewModel.Instance when the object is built. Loading the
 * view subscribes to the two device events, and unloading or Dispose unsubscribes. When either
 * event arrives, the virtual OnDeviceConnectionChanged re-reads the shared device or clears it,
 * and then every derived property raises a change notification. Subclasses can override that hook
 * to react to connection changes.
 */
using System;
using BradeRio;
using MidaVik;

using DrataRa.Enums;

namespace DrataRa.ViewModels
{
    /// <summary>
    /// ViewModel base class that allows all its attributes and functionalities to be
    /// re-used by other viewmodels that need them.
    /// </summary>
    public class DeviceDependentViewModel : BaseLoadingViewModel, IDisposable
    {
        public DeviceDependentViewModel(params DesertEvent[] subscribedEvents)
            : base(subscribedEvents)
        {

        }
        

        /// <summary>
        /// Field initializers run before the constructor body, so the device connected at
        /// construction time is captured here, and MainUserControlViewModel.Instance must already
        /// exist.
        /// </summary>
        private ValneviaDevice _connectedDevice = MainUserControlViewModel.Instance.ConnectedDevice;

        public ValneviaDevice ConnectedDevice
        {
            get => _connectedDevice;
            set
            {
                // IsConnected and the three device info properties have no backing fields, so they
                // are re-announced here; without this, bindings on them would keep showing the old
                // device.
                this.ChangeProperty(ref _connectedDevice, value);
                NotifyPropertyChanged(nameof(IsConnected));
                NotifyPropertyChanged(nameof(DeviceType));
                NotifyPropertyChanged(nameof(DeviceName));
                NotifyPropertyChanged(nameof(DeviceSerialNumber));
            }
        }

        public bool IsConnected => ConnectedDevice != null;

        /// <summary>
        /// Null when no device is connected or the device has no Info, so bindings get an empty
        /// value instead of an exception.
        /// </summary>
        public DeviceType? DeviceType => ConnectedDevice?.Info?.TypeId;
        public string DeviceName => ConnectedDevice?.Info?.Name;
        public string DeviceSerialNumber => ConnectedDevice?.Info?.SerialNumber;

        public bool IsSubscribed { get; set; } = false;

        public override void OnViewLoaded()
        {
            base.OnViewLoaded();

            // Subscribing happens on view load rather than in the constructor, so a view model
            // whose view was never shown does not receive device events.
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.DeviceConnected, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.DeviceDisconnected, this);
        }

        public override void OnViewUnloaded()
        {
            base.OnViewUnloaded();
            // UnsubscribeDeviceEvents is public and is also called by Dispose, so it can run more
            // than once for the same instance.
            UnsubscribeDeviceEvents();
        }

        public void UnsubscribeDeviceEvents()
        {
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.DeviceConnected, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.DeviceDisconnected, this);
        }

        public void Dispose()
        {
            UnsubscribeDeviceEvents();
        }

        /// <summary>
        ///     Executes when an event was triggered
        /// </summary>
        /// <param name="appEvent">This variable has the triggered event </param>
        /// <param name="parameter">Parameters are variables that gives extra information about the event if registered. </param>
        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);

            switch (appEvent)
            {
                case DesertEvent.DeviceConnected:
                    // On connect the device is read from the shared main view model; on disconnect
                    // it is cleared.
                    OnDeviceConnectionChanged(true);
                    // The full notification set is raised again after the hook, so an override of
                    // OnDeviceConnectionChanged that does not use the ConnectedDevice setter still
                    // refreshes the bindings.
                    NotifyDevicePropertiesChanged();
                    break;
                case DesertEvent.DeviceDisconnected:
                    OnDeviceConnectionChanged(false);
                    NotifyDevicePropertiesChanged();
                    break;
            }
        }

        private void NotifyDevicePropertiesChanged()
        {
            NotifyPropertyChanged(nameof(ConnectedDevice));
            NotifyPropertyChanged(nameof(IsConnected));
            NotifyPropertyChanged(nameof(DeviceType));
            NotifyPropertyChanged(nameof(DeviceName));
            NotifyPropertyChanged(nameof(DeviceSerialNumber));
        }

        /// <summary>
        /// Virtual hook for subclasses; the base version assigns through the ConnectedDevice
        /// setter, which also raises the derived-property notifications.
        /// </summary>
        protected virtual void OnDeviceConnectionChanged(bool isConnected)
        {
            ConnectedDevice = isConnected ? MainUserControlViewModel.Instance.ConnectedDevice : null;
        }
    }
}
