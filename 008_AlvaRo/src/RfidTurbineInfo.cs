/*
 * Captures, as a mutable object, what was read from an RFID-tagged turbine and the state of the
 * device around it. IsDeviceReady starts true and SerialNumber starts empty rather than null.
 * Every other member starts at its type's default: Raw is null and CalibrationDate is
 * DateTime.MinValue.
 */
using BradeRio;
using System;

namespace AlvaRo
{
    public class RfidTurbineInfo
    {
        public bool IsDeviceReady { get; set; } = true;

        public bool IsRfidTurbineInserted { get; set; }

        public string SerialNumber { get; set; } = string.Empty;

        public short TestNumber { get; set; }

        public TurbineType TurbineType { get; set; }

        public bool HasMouthPiece { get; set; }

        public DateTime CalibrationDate { get; set; }

        public float ExpirationError { get; set; }
        public float InspirationError { get; set; }

        public bool IsReadingTagError { get; set; }

        public string ErrorMessage { get; set; }

        public int Flow { get; set; }

        public int Delta { get; set; }

        public byte[] Raw { get; set; }
    }
}
