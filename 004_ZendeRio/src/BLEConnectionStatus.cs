/*
 * Event data telling whether a BLE link is up and whether the device reported itself busy.
 */
using System;

namespace ZendeRio
{
	public class BLEConnectionStatus : EventArgs
	{
		public bool Connected { get; set; }
		public bool Disconnected { get; set; }
		public bool DeviceIsBusy { get; set; }

		public BLEConnectionStatus(bool connected, bool deviceIsBusy = false)
		{
			Connected = connected;
			// Starts as the inverse of Connected.
			Disconnected = !connected;
			DeviceIsBusy = deviceIsBusy;
		}
	}
}
