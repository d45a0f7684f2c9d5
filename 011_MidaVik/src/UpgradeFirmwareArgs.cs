/*
 * Immutable payload reporting firmware upgrade progress and status, with an optional
 * firmware-update exception and a debug string that defaults to null.
 */
using System;
using AlvaRo;

namespace MidaVik
{
    public class UpgradeFirmwareArgs : EventArgs
    {
        public UpgradeFirmwareArgs(int progress, UpgradeFirmwareStatus status,
                                    DeviceFirmwareUpdateException ex, string debugInfo = null)
        {
            Progress = progress;
            Status = status;
            Exception = ex;
            DebugInfo = debugInfo;
        }

        public int Progress { get; }

        public UpgradeFirmwareStatus Status { get; }

        public DeviceFirmwareUpdateException Exception { get; }

        public string DebugInfo { get; }
    }
}
