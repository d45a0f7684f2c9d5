/*
 * Oximetry event payloads: timestamped SpO2 and heart-rate readings, each with a signal value,
 * plus a completion result.
 */
using System;

namespace MidaVik
{
    public class OximetrySpO2Args : EventArgs
    {
        public OximetrySpO2Args(DateTime time, int spO2, int signal)
        {
            Time = time;
            SpO2 = spO2;
            Signal = signal;
        }

        public DateTime Time { get; }

        public int SpO2 { get; }

        public int Signal { get; }
    }

    public class OximetryHeartRateArgs : EventArgs
    {
        public OximetryHeartRateArgs(DateTime time, int heartRate, int signal)
        {
            Time = time;
            HeartRate = heartRate;
            Signal = signal;
        }

        public DateTime Time { get; }

        public int HeartRate { get; }

        public int Signal { get; }
    }

    public class OximetryCompleteArgs : EventArgs
    {
        /// <summary>
        /// Results holds the outcome as raw bytes, with any exception raised during the run.
        /// </summary>
        public OximetryCompleteArgs(byte[] results, Exception e)
        {
            Results = results;
            Exception = e;
        }

        public byte[] Results { get; }

        public Exception Exception { get; }
    }
}
