/*
 * Implements the transport hooks of ValneviaCommBase on a ValneviaWdmUsb link. Send finds the
 * device, sends the command byte, then writes a copy of any payload. Receive retries ReadData
 * every 10 ms until the full count arrives or the timeout passes. ReadDeviceInfo sizes its buffer
 * from the device's product id before reading. Every USB call runs under one per-instance lock, so
 * sends, read attempts and info reads on one instance never overlap.
 */
using CyreMex;
using System;
using System.Threading;

namespace AlvaRo
{
    /// <summary>
    /// The device protocol over the WDM USB link: command bytes as control requests, payloads and answers on
    /// the bulk pipes, the device information area read with cod_GET_DEVICE_INFO.
    /// </summary>
    public class ValneviaCommUSB : ValneviaCommBase
    {
        /// <summary>
        /// Built on the first GetInstance call with its own ValneviaWdmUsb; instances made with the
        /// public constructor are separate from it.
        /// </summary>
        private static ValneviaCommUSB _instance;
        private readonly ValneviaWdmUsb _usb;
        private readonly object _lock = new();

        public ValneviaCommUSB(ValneviaWdmUsb usb)
        {
            _usb = usb;
        }

        public static ValneviaCommUSB GetInstance() => _instance ??= new ValneviaCommUSB(new ValneviaWdmUsb());

        protected override bool Send(byte command, byte[] payload = null)
        {
            lock (_lock)
            {
                if (!_usb.FindMyDevice() || !_usb.SendCommand(command)) return false;
                if (payload == null || payload.Length == 0) return true;
                // WriteData takes the array by ref, so a copy is passed instead of the caller's
                // payload.
                var data = (byte[])payload.Clone();
                return _usb.WriteData(ref data, (uint)data.Length);
            }
        }

        protected override bool Receive(byte[] buffer, int count, int timeoutMs)
        {
            // The deadline is checked only after an attempt, so even a timeout of 0 makes one
            // read; the lock is released during each sleep so Send can run between attempts.
            var deadline = DateTime.Now.AddMilliseconds(timeoutMs);
            var data = new byte[count];
            do
            {
                lock (_lock)
                {
                    if (_usb.ReadData(ref data, (uint)count))
                    {
                        // The caller's buffer must hold at least count bytes.
                        Array.Copy(data, buffer, count);
                        return true;
                    }
                }
                Thread.Sleep(10);
            } while (DateTime.Now < deadline);
            return false;
        }

        protected override bool ReadDeviceInfo(out byte[] rawInfo, out ushort pid)
        {
            // rawInfo stays null on any failure, but pid stays 0 only when no device is found; a
            // failed GetCommand returns false with pid already set.
            rawInfo = null;
            pid = 0;
            lock (_lock)
            {
                if (!_usb.FindMyDevice()) return false;
                pid = _usb.GetActualPid();
                var sda = new byte[_usb.GetSdaLen(pid)];
                if (!_usb.GetCommand(ref sda, sda.Length, (byte)ValneviaCommand.cod_GET_DEVICE_INFO)) return false;
                rawInfo = sda;
                return true;
            }
        }

        public override int GetNumberOfConnectedDevices() => _usb.GetConnectedUsbDeviceNumber();
    }
}
