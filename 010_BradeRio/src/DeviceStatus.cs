using System;
using System.Collections.Generic;

namespace BradeRio
{
    /// <summary>
    /// Class that represents the current status of the device
    /// </summary>
    public class DeviceStatus
    {
        /// <summary>
        /// Indicates if the device is enabled
        /// </summary>
        public Boolean IsDeviceEnabled { get; set; }

        /// <summary>
        /// Indicates if the device can take SpO2 measurements
        /// </summary>
        public Boolean OxiCardOnBoard { get; set; }

        /// <summary>
        /// Indicates if SpO2 is enabled
        /// </summary>
        public Boolean SpO2Enabled { get; set; }

        /// <summary>
        /// Indicates if the real time test are enabled
        /// </summary>
        public Boolean RealTimeTestsEnabled { get; set; }

        /// <summary>
        /// Indicate if the device detect the oximeter
        /// </summary>
        public Boolean IsOximeterPresent { get; set; }

        /// <summary>
        /// Indicate if the device detect the spirometer
        /// </summary>
        public Boolean IsSpirometerPresent { get; set; }

        /// <summary>
        /// Indicate if the firmware is the original one
        /// </summary>
        public Boolean IsFirmwareOriginal { get; set; }

        /// <summary>
        /// Percentaje of free memory
        /// </summary>
        public Byte? PercentageOfFreeMemory { get; set; }

        /// <summary>
        /// Indicate if the device is Pin protected
        /// </summary>
        public Boolean IsPinProtected { get; set; }

        /// <summary>
        /// Pin attempts left
        /// </summary>
        public byte? PinAttemptsLeft { get; set; }

        /// <summary>
        /// Battery level
        /// </summary>
        public byte? BatteryLevel { get; set; }


        /// <summary>
        /// LetterForId
        /// </summary>
        public Char? LetterForId { get; set; }

        /// <summary>
        /// Capabilities
        /// </summary>
        public List<DeviceCapability> Capabilities { get; set; }

        /// <summary>
        /// ExpirationCalibrationFactor
        /// </summary>
        public ushort? ExpirationCalibrationFactor { get; set; }

        /// <summary>
        /// InspirationCalibrationFactor
        /// </summary>
        public ushort? InspirationCalibrationFactor { get; set; }
    }
}
