/*
 * Keeps one shared instance that watches Windows device-change messages on the main window and
 * tracks the single connected USB device. RegisterToUsbEvents hooks the window procedure through a
 * lazily created HwndSource. Each message about a device with the expected vendor id clears the
 * cached device, reads it again through GetDeviceConnected and raises the connected or
 * disconnected event. SetConnectionToNull is the one place that drops the cached device and resets
 * calibration info.
 */
using AlvaRo;
using MidaVik.USB;
using SymeTro;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BradeRio;
using System.Windows.Interop;

namespace MidaVik
{
    public class UsbManager
    {
        private ValneviaDevice _ConnectedDevice;
        private HwndSource _source;
        private static UsbManager _instance;

        private event EventHandler OnValneviaDeviceConnected;
        private event EventHandler OnValneviaDeviceDisconnected;

        private HwndSource Source
        {
            get
            {
                // The first access registers for device notifications on the process's main window
                // handle and wraps it. Setting Source to null makes the next access register
                // again.
                if (_source == null)
                {
                    IntPtr handle = Process.GetCurrentProcess().MainWindowHandle;
                    USB.UsbNotification.RegisterUsbDeviceNotification(handle);
                    _source = HwndSource.FromHwnd(handle);
                }
                return _source;
            }
            set => _source = value; 
        }

        /// <summary>
        /// Creates the single instance on the first call and returns that same object afterwards.
        /// </summary>
        public static UsbManager GetInstance()
        {
            var instance = _instance ?? new UsbManager();
            _instance = instance;
            return instance;
        }



        public ValneviaDevice GetDeviceConnected(bool forceNewInstance = false)
        {
            // A cached device is returned as it is, whatever forceNewInstance says. Callers that
            // want fresh data must clear the cache first, as HwndHandler does.
            if (_ConnectedDevice != null) {
                return _ConnectedDevice;
            }
            ValneviaCommUSB communication = ValneviaCommUSB.GetInstance();
            ushort pid = 0;
            byte[] rawInfo = new byte[0];

            try
            {                
                communication.GetDeviceInfo(ref rawInfo, ref pid);

                // A zero pid means no device answered, so the cache is cleared and null is
                // returned.
                if (pid == 0)
                {
                    SetConnectionToNull();
                    return _ConnectedDevice;
                }

                // A pid with no info bytes yields a device that holds only the pid and its family,
                // with no Status or RawInfo.
                if (rawInfo == null)
                {
                    _ConnectedDevice = new ValneviaDevice(CommunicationType.USB, true){
                        Info = new DeviceInfo{
                            Pid = pid,
                            Family = ParserFile.TryToGetDeviceFamily(pid)
                        }
                    };

                    return _ConnectedDevice;
                }

                if (_ConnectedDevice != null && !forceNewInstance && !_ConnectedDevice.IsInBoot && _ConnectedDevice != null && _ConnectedDevice.RawInfo.SequenceEqual(rawInfo))
                {
                    return _ConnectedDevice;
                }
                // Info and status are both parsed from the same raw bytes and pid, and RawInfo is
                // kept alongside them.
                var deviceInfo = ParserFile.GetDeviceInfo(rawInfo, pid);
                var deviceStatus = ParserFile.GetDeviceStatus(rawInfo, pid);

                _ConnectedDevice = new ValneviaDevice(CommunicationType.USB)
                {
                    Info = deviceInfo,
                    Status = deviceStatus,
                    RawInfo = rawInfo
                };
                return _ConnectedDevice;
            }
            catch (DeviceNotFoundException)
            {
                SetConnectionToNull();
                throw;
            }
            catch (DeviceNotRecognizedException)
            {
                throw;
            }
            catch (DeviceComunicationException)
            {
                SetConnectionToNull();
                throw;
            }
        }

        public void RegisterToUsbEvents(EventHandler onDeviceConnected = null, EventHandler onDeviceDisconnected = null)
        {
            if (onDeviceConnected != null)
            {
                OnValneviaDeviceConnected += onDeviceConnected;
            }

            if (onDeviceDisconnected != null)
            {                
                OnValneviaDeviceDisconnected += onDeviceDisconnected;
            }
            Source.RemoveHook(new HwndSourceHook(HwndHandler));
            Source.AddHook(new HwndSourceHook(HwndHandler));
        }

        public void UnregisterToUsbEvents(EventHandler onDeviceConnected = null, EventHandler onDeviceDisconnected = null)
        {
            if (onDeviceConnected != null)
            {
                OnValneviaDeviceConnected -= onDeviceConnected;
            }

            if (onDeviceDisconnected != null)
            {
                OnValneviaDeviceDisconnected -= onDeviceDisconnected;
            }
            // Once no handlers remain, RemoveHook finds the hook by delegate equality, which matches
            // because the delegate wraps the same instance method. Source is then nulled so a later
            // RegisterToUsbEvents registers again.
            if (OnValneviaDeviceConnected == null && OnValneviaDeviceDisconnected == null)
            {
                Source.RemoveHook(new HwndSourceHook(HwndHandler));
                USB.UsbNotification.UnregisterUsbDeviceNotification();
                Source = null;
            }
        }

        private IntPtr HwndHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == Win32.WM_DEVICECHANGE)
            {
                // A zero lParam carries no broadcast structure, so only positive pointers are
                // read. Devices from other vendors give no pid and are ignored.
                if (lParam.ToInt64() > 0)
                {
                    var pidOfValneviaDevice = UsbUtility.GetValneviaDevicePid(lParam);

                    if (pidOfValneviaDevice.HasValue)
                    {
                        // The cache is cleared first so that GetDeviceConnected really queries the
                        // device. Any failure leaves the list empty, and the event still fires
                        // with that empty list.
                        SetConnectionToNull();
                        var connectedDevices = new List<ValneviaDevice>();

                        try
                        {
                            _ConnectedDevice = GetDeviceConnected(forceNewInstance: true);
                            connectedDevices.Add(_ConnectedDevice);
                        }
                        catch (Exception e1)
                        {
                            _ConnectedDevice = null;
                        }                        
                        var args = new DevicesArgs(connectedDevices);
                        switch (wParam.ToInt32())
                        {
                            case (int)Win32.DeviceNotificationEvents.DBT_DEVICEARRIVAL:
                                OnValneviaDeviceConnected?.Invoke(GetInstance(), args);
                                
                                break;
                            // On removal the device lookup above has already run; the cache is
                            // cleared again only after the disconnected handlers return.
                            case (int)Win32.DeviceNotificationEvents.DBT_DEVICEREMOVECOMPLETE:
                                OnValneviaDeviceDisconnected?.Invoke(GetInstance(), args);
                                SetConnectionToNull();
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            return IntPtr.Zero;
        }

        private void SetConnectionToNull()
        {
            // Resets calibration info on the shared communication object and clears the device's
            // test callbacks before dropping the reference.
            var communication = ValneviaCommUSB.GetInstance();
            communication.ResetCalibrationInfo();
            _ConnectedDevice?.ClearTestCallbacks();
            _ConnectedDevice = null;
        }
    }
}
