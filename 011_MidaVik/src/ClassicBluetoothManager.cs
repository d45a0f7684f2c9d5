/*
 * Wraps the shared ValneviaCommClassicBt instance for classic Bluetooth devices. It forwards
 * discovery events, turns connection-state changes into connected and disconnected events, and
 * caches the device built from a 53-byte info read. Connect subscribes two internal handlers that
 * both remove themselves on an error or a disconnect, so each attempt subscribes them once.
 * Connected events are raised from the internal state handler, so any handler registered before
 * the state changes is reached.
 */
using System;
using System.Linq;
using System.Threading;
using CalveRix.Events;
using CalveRix.Models;
using AlvaRo;
using BradeRio;
using SymeTro;

namespace MidaVik
{
    public class ClassicBluetoothManager
    {
        private static ClassicBluetoothManager _instance;
        private ValneviaDevice _connectedDevice;
        /// <summary>
        /// Static and shared by all calls. StopDiscovery reassigns it from
        /// ValneviaCommClassicBt.GetInstance().
        /// </summary>
        static ValneviaCommClassicBt classicBtComm = ValneviaCommClassicBt.GetInstance();

        public static ClassicBluetoothManager GetInstance()
        {
            return _instance ?? (_instance = new ClassicBluetoothManager());
        }

        public event EventHandler<BluetoothDeviceInfo> DeviceDiscovered;
        public event EventHandler<DiscoveryCompletedEventArgs> DeviceDiscoveringCompleted;

        private event EventHandler OnValneviaDeviceConnected;
        private event EventHandler OnValneviaDeviceConnectionError;
        private event EventHandler OnValneviaDeviceDisconnected;
        private event EventHandler ValneviaBluetoothStateOn;
        private event EventHandler ValneviaBluetoothStateOff;

        /// <summary>
        /// Only stores the non-null handlers. Nothing is subscribed to classicBtComm here, because
        /// the handlers Connect adds raise these events directly.
        /// </summary>
        public void RegisterToClassicBtEvents(EventHandler onDeviceConnected = null,
                                              EventHandler onDeviceDisconnected = null,
                                              EventHandler bluetoothStateOn = null,
                                              EventHandler bluetoothStateOff = null,
                                              EventHandler connectionError = null)
        {
            if (onDeviceConnected != null) OnValneviaDeviceConnected += onDeviceConnected;
            if (onDeviceDisconnected != null) OnValneviaDeviceDisconnected += onDeviceDisconnected;
            if (bluetoothStateOn != null) ValneviaBluetoothStateOn += bluetoothStateOn;
            if (bluetoothStateOff != null) ValneviaBluetoothStateOff += bluetoothStateOff;
            if (connectionError != null) OnValneviaDeviceConnectionError += connectionError;
        }

        /// <summary>
        /// Removes only the handlers that are given. When a connected handler is given, the event's
        /// remaining delegate is also removed from classicBtComm.Connected.
        /// </summary>
        public void UnRegisterToClassicBtEvents(EventHandler onDeviceConnected = null,
                                                EventHandler onDeviceDisconnected = null,
                                                EventHandler bluetoothStateOn = null,
                                                EventHandler bluetoothStateOff = null,
                                                EventHandler connectionError = null)
        {
            if (onDeviceConnected != null)
            {
                OnValneviaDeviceConnected -= onDeviceConnected;
                classicBtComm.Connected -= OnValneviaDeviceConnected;
            }

            if (onDeviceDisconnected != null) OnValneviaDeviceDisconnected -= onDeviceDisconnected;
            if (bluetoothStateOn != null) ValneviaBluetoothStateOn -= bluetoothStateOn;
            if (bluetoothStateOff != null) ValneviaBluetoothStateOff -= bluetoothStateOff;
            if (connectionError != null) OnValneviaDeviceConnectionError -= connectionError;
        }

        /// <summary>
        /// Returns the cached value without reading when there is no connection or when a device is
        /// already cached and no new instance is forced. Otherwise it waits one second and then reads 53 bytes; a response of 0
        /// disconnects and returns null. The buffer is parsed for info and status, with 0 as the
        /// second argument to both, and the new device is cached.
        /// </summary>
        public ValneviaDevice GetDeviceConnected(bool forceNewInstance = false)
        {
            if (!classicBtComm.IsConnected) return _connectedDevice;

            if (_connectedDevice != null && !forceNewInstance) return _connectedDevice;

            var rawInfo = new byte[53];
            Thread.Sleep(1000);
            var responseOk = ValneviaCommClassicBt.GetInstance().GetDeviceInfo(ref rawInfo);

            if (responseOk == 0)
            {
                Disconnect();
                return null;
            }

            if (_connectedDevice != null && forceNewInstance == false && _connectedDevice.IsInBoot == false)
                if (_connectedDevice != null && rawInfo.ToList().SequenceEqual(_connectedDevice.RawInfo.ToList())) return _connectedDevice;

            var info = ParserBase.GetDeviceInfo(rawInfo, 0);
            var status = ParserBase.GetDeviceStatus(rawInfo, 0);

            _connectedDevice = new ValneviaDevice(CommunicationType.ClassicBluetooth)
                                   {
                                       Info = info,
                                       Status = status,
                                       RawInfo = rawInfo
                                   };

            return _connectedDevice;
        }

        /// <summary>
        /// Forwards the handlers the public events hold at this moment. Later subscribers are not
        /// forwarded until the next start.
        /// </summary>
        public void StartDiscovery()
        {
            classicBtComm.DeviceDiscovered += DeviceDiscovered;
            classicBtComm.DeviceDiscoveringCompleted += DeviceDiscoveringCompleted;
            classicBtComm.StartDiscovery();
        }

        public void StopDiscovery()
        {
            classicBtComm = ValneviaCommClassicBt.GetInstance();
            classicBtComm.DeviceDiscovered -= DeviceDiscovered;
            classicBtComm.DeviceDiscoveringCompleted -= DeviceDiscoveringCompleted;
            classicBtComm.StopDiscovery();
        }

        /// <summary>
        /// Subscribes the error and state handlers before connecting, so a result raised during
        /// Connect is still received.
        /// </summary>
        public void Connect(string id)
        {
            classicBtComm.ErrorOccurred += ClassicBtCommOnErrorOccurred;
            classicBtComm.ConnectionStateChanged += ClassicBtCommOnConnectionStateChanged;
            classicBtComm.Connect(id);
        }

        /// <summary>
        /// Unsubscribes both Connect handlers so a later Connect does not add duplicates, then
        /// passes the sender and args to error subscribers.
        /// </summary>
        private void ClassicBtCommOnErrorOccurred(object sender, EventArgs e)
        {
            classicBtComm.ErrorOccurred -= ClassicBtCommOnErrorOccurred;
            classicBtComm.ConnectionStateChanged -= ClassicBtCommOnConnectionStateChanged;
            OnValneviaDeviceConnectionError?.Invoke(sender, e);
        }

        public void Disconnect()
        {
            classicBtComm.Disconnect();
        }

        /// <summary>
        /// A connected state keeps both handlers subscribed, so a later disconnect or error is
        /// still seen. A disconnected state unsubscribes them and raises the disconnected event
        /// before clearing the cache, so handlers run while the old device is still cached.
        /// </summary>
        private void ClassicBtCommOnConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            if (e.IsConnected)
                OnValneviaDeviceConnected?.Invoke(sender, e);
            else
            {
                classicBtComm.ErrorOccurred -= ClassicBtCommOnErrorOccurred;
                classicBtComm.ConnectionStateChanged -= ClassicBtCommOnConnectionStateChanged;
                OnValneviaDeviceDisconnected?.Invoke(this, EventArgs.Empty);
                SetConnectionToNull();
            }
        }

        /// <summary>
        /// Clears the device's test callbacks before dropping the reference.
        /// </summary>
        private void SetConnectionToNull()
        {
            _connectedDevice?.ClearTestCallbacks();
            _connectedDevice = null;
        }
    }
}
