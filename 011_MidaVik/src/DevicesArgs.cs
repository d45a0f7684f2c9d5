/*
 * Wraps a list of devices for an event, and only this assembly can create one.
 */
using System;
using System.Collections.Generic;

namespace MidaVik
{
    public class DevicesArgs : EventArgs
    {
        internal DevicesArgs(List<ValneviaDevice> devices)
        {
            Devices = devices;
        }

        public List<ValneviaDevice> Devices { get; }
    }
}
