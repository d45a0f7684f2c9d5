/*
 * View model for one device entry. It exposes the device's connection state and two commands that
 * raise events carrying the device, so the code that subscribes does the actual connect or
 * disconnect. The disconnect option is shown only for a connected Bluetooth Low Energy device.
 */
using BradeRio;
using MidaVik;

namespace DrataRa.ViewModels.Device.Bluetooth
{
    internal class ValneviaDeviceItemViewModel : DesertViewModel
    {
        private ValneviaDevice _device;
        private bool _isConnected;
        private bool _isDisconnectVisible;

        public event Action<ValneviaDevice>? OnConnectDevice;
        public event Action<ValneviaDevice>? OnDisconnectDevice;

        public ValneviaDevice Device
        {
            get => _device;
            set => ChangeProperty(ref _device, value);
        }

        public bool IsConnected
        {
            get => _isConnected;
            set => ChangeProperty(ref _isConnected, value);
        }
        /// <summary>
        /// This is false when Device is null.
        /// </summary>
        public bool IsBLE => Device?.CommunicationType == CommunicationType.BluetoothLowEnergy;

        /// <summary>
        /// A new command instance is created on every read of this property.
        /// </summary>
        public SimpleCommand ConnectDeviceCommand => new SimpleCommand(ConnectDevice);
        public SimpleCommand DisconnectedDeviceCommand => new SimpleCommand(DisconnectDevice);
        public bool IsDisconnectVisible
        {
            get
            {
                // The getter recomputes the value from IsConnected and IsBLE on every read, so a
                // value given to the setter is replaced the next time the property is read.
                _isDisconnectVisible = IsConnected && IsBLE;
                return _isDisconnectVisible;
            }
            set => ChangeProperty(ref _isDisconnectVisible, value);
        }
        private void ConnectDevice()
        {
            // Nothing is raised when no device is assigned, so handlers never receive null.
            if (_device != null)
                OnConnectDevice?.Invoke(Device);
        }

        private void DisconnectDevice()
        {
            if (_device != null)
                OnDisconnectDevice?.Invoke(Device);
        }
    }
}
