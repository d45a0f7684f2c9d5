/*
 * Models turbine calibration data and its two-byte device encoding. CalibrationEnvironmentInfo and
 * CalibrationError each convert between integers and two-byte buffers stored high byte first. They
 * build these either from values the caller supplies or from device buffers whose payload sits at
 * indexes 1 and 2 in a given byte order. CalibrationError keeps corrections in hundredths of a
 * percent and checks them against thresholds. CalibrationInfo holds the settings, counters and
 * maneuver tables of one calibration run, with expiration and inspiration maneuvers kept in
 * separate lists.
 */
using System;
using System.Collections.Generic;
using BradeRio;

namespace AlvaRo
{
    public class CalibrationEnvironmentInfo : ICloneable
    {
        /// <summary>
        /// Each buffer is stored high byte first. With the parameterless constructor, each stays as
        /// two zero bytes.
        /// </summary>
        internal byte[] TemperatureBuffer { get; } = new byte[2];
        internal byte[] PressureBuffer { get; } = new byte[2];
        internal byte[] HumidityBuffer { get; } = new byte[2];

        internal CalibrationEnvironmentInfo() { }

        /// <summary>
        /// The properties keep the sign, but the buffers hold the absolute value, so a temperature
        /// of -5 is encoded as [0, 5].
        /// </summary>
        public CalibrationEnvironmentInfo(int temperature, int pressure, int humidity)
        {
            Temperature = temperature;
            Pressure = pressure;
            Humidity = humidity;

            TemperatureBuffer = GetValueBufferFromValue(temperature);
            PressureBuffer = GetValueBufferFromValue(pressure);
            HumidityBuffer = GetValueBufferFromValue(humidity);
        }

        /// <summary>
        /// Each input buffer needs at least three bytes. Index 0 is skipped and the value is read
        /// from indexes 1 and 2, then stored high byte first.
        /// </summary>
        internal CalibrationEnvironmentInfo(byte[] temperatureBuffer, byte[] pressureBuffer, byte[] humidityBuffer,
            Endianness endianness)
        {
            TemperatureBuffer = ParseValueBuffer(temperatureBuffer, endianness);
            PressureBuffer = ParseValueBuffer(pressureBuffer, endianness);
            HumidityBuffer = ParseValueBuffer(humidityBuffer, endianness);

            Temperature = GetValueIntegerFromValueBuffer(temperatureBuffer, endianness);
            Pressure = GetValueIntegerFromValueBuffer(pressureBuffer, endianness);
            Humidity = GetValueIntegerFromValueBuffer(humidityBuffer, endianness);
        }

        public int Temperature { get; }
        public int Pressure { get; }
        public int Humidity { get; }

        /// <summary>
        /// Reverses the two payload bytes for little-endian input so that index 0 is always the
        /// high byte. For example, big-endian [x, 1, 44] and little-endian [x, 44, 1] both give
        /// 1*256+44 = 300. The result always lies in 0..65535.
        /// </summary>
        private static int GetValueIntegerFromValueBuffer(byte[] valueBuffer, Endianness endianness)
        {
            var bufferCopy = new[]
            {
                valueBuffer[1],
                valueBuffer[2]
            };

            if (endianness == Endianness.LittleEndian) Array.Reverse(bufferCopy);

            return bufferCopy[0] * 256 + bufferCopy[1];
        }

        /// <summary>
        /// Splits the absolute value into a high byte and a low byte, so 300 gives [1, 44]. Values
        /// above 65535 lose every bit beyond the lowest 16 in the byte casts.
        /// </summary>
        private static byte[] GetValueBufferFromValue(int value)
        {
            value = Math.Abs(value);
            var highByte = (byte) (value / 256);
            var lowByte = (byte) (value % 256);

            return new[]
            {
                highByte, lowByte
            };
        }

        /// <summary>
        /// Returns only the two payload bytes, reordered so the high byte comes first.
        /// </summary>
        private static byte[] ParseValueBuffer(byte[] buffer, Endianness endianness)
        {
            var bufferCopy = new[]
            {
                buffer[1],
                buffer[2]
            };

            if (endianness == Endianness.LittleEndian) Array.Reverse(bufferCopy);

            return bufferCopy;
        }

        /// <summary>
        /// This is a shallow copy, so the clone shares the three buffer arrays with the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    public class CalibrationError
    {
        /// <summary>
        /// Defaults to an all-zero environment. The four-argument constructor or the setter
        /// replaces it.
        /// </summary>
        public CalibrationEnvironmentInfo CalibrationEnvironmentInfo { get; set; } = new CalibrationEnvironmentInfo();

        /// <summary>
        /// Errors are counted in hundredths of a percent, so 125 means 1.25 %.
        /// </summary>
        internal CalibrationError(int expError, int inspError, Endianness endianness)
        {
            ExpError = expError;
            InspError = inspError;

            ExpErrorBuffer = GetErrorBufferFromError(expError);
            InspErrorBuffer = GetErrorBufferFromError(inspError);
        }

        /// <summary>
        /// Device buffers use the same layout as the environment buffers: the payload is at indexes
        /// 1 and 2, in the byte order given by endianness.
        /// </summary>
        internal CalibrationError(byte[] expErrorBuffer, byte[] inspErrorBuffer, Endianness endianness)
        {
            ExpErrorBuffer = ParseErrorBuffer(expErrorBuffer, endianness);
            InspErrorBuffer = ParseErrorBuffer(inspErrorBuffer, endianness);

            ExpError = GetErrorIntegerFromErrorBuffer(expErrorBuffer, endianness);
            InspError = GetErrorIntegerFromErrorBuffer(inspErrorBuffer, endianness);
        }

        /// <summary>
        /// Rounds the percentages to hundredths: 1.254 becomes 125 and -0.5 becomes -50. Math.Round
        /// rounds halves to even, so 0.125 gives 12.5 and then 12.
        /// </summary>
        public CalibrationError(float expCorrectionPercentage, float inspCorrectionPercentage, Endianness endianness) :
            this((int) Math.Round(expCorrectionPercentage * 100F), (int) Math.Round(inspCorrectionPercentage * 100F),
                endianness)
        {
        }

        public CalibrationError(float expCorrectionPercentage, float inspCorrectionPercentage, Endianness endianness,
            CalibrationEnvironmentInfo calibrationEnvironmentInfo) : this(expCorrectionPercentage,
            inspCorrectionPercentage, endianness)
        {
            CalibrationEnvironmentInfo = calibrationEnvironmentInfo;
        }

        internal int ExpError { get; }
        internal int InspError { get; }

        internal float ExpErrorPerc => ExpError / 100F;
        internal float InspErrorPerc => InspError / 100F;

        internal byte[] ExpErrorBuffer { get; }
        internal byte[] InspErrorBuffer { get; }

        /// <summary>
        /// Any direction other than Expiring or Inspiring gives 0.
        /// </summary>
        public int GetError(FlowDirection flowDirection)
        {
            switch (flowDirection)
            {
                case FlowDirection.Expiring:
                    return ExpError;
                case FlowDirection.Inspiring:
                    return InspError;
                default:
                    return 0;
            }
        }

        public float GetErrorPercentage(FlowDirection flowDirection)
        {
            switch (flowDirection)
            {
                case FlowDirection.Expiring:
                    return ExpErrorPerc;
                case FlowDirection.Inspiring:
                    return InspErrorPerc;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Both bounds are inclusive, and both directions must pass.
        /// </summary>
        internal bool IsWithinThreshold(float lowerExpThreshold, float upperExpThreshold, float lowerInspThreshold,
            float upperInspThreshold)
        {
            var isExpWithinThreshold = ExpErrorPerc >= lowerExpThreshold && ExpErrorPerc <= upperExpThreshold;
            var isInspWithinThreshold = InspErrorPerc >= lowerInspThreshold && InspErrorPerc <= upperInspThreshold;

            return isExpWithinThreshold && isInspWithinThreshold;
        }

        /// <summary>
        /// Checks each direction against the symmetric band from -threshold to +threshold. When
        /// checkDistance is set and both pass, the two percentages must also be no more than 3
        /// points apart. For example, with threshold 5, exp 2.5 and insp -1.0, both are inside the
        /// band, but they differ by 3.5, so the result is false.
        /// </summary>
        internal bool IsWithinThresholdForCalibration2(float errorThreshold, bool checkDistance = true)
        {
            var isExpWithinThreshold = -errorThreshold <= ExpErrorPerc && ExpErrorPerc <= errorThreshold;
            var isInspWithinThreshold = -errorThreshold <= InspErrorPerc && InspErrorPerc <= errorThreshold;

            if (checkDistance && isExpWithinThreshold && isInspWithinThreshold &&
                Math.Abs(ExpErrorPerc - InspErrorPerc) > 3)
            {
                return false;
            }

            return isExpWithinThreshold && isInspWithinThreshold;
        }

        /// <summary>
        /// Undoes GetErrorBufferFromError, flipping the sign. A raw value of 0..32767 comes back
        /// negated, so 125 gives -125; a raw value above 32767 gives 65536 minus it, so 65411 gives
        /// 125.
        /// </summary>
        private static int GetErrorIntegerFromErrorBuffer(byte[] errorBuffer, Endianness endianness)
        {
            var bufferCopy = new[]
            {
                errorBuffer[1],
                errorBuffer[2]
            };

            if (endianness == Endianness.LittleEndian) Array.Reverse(bufferCopy);

            var value = bufferCopy[0] * 256 + bufferCopy[1];

            if (value <= 32767)
                return -value;

            return 65536 - value;
        }

        /// <summary>
        /// A positive error is stored as 65536 minus the value, so 125 becomes 65411 = [255, 131].
        /// A negative error is stored as its absolute value, so -125 becomes [0, 125], and zero
        /// stays [0, 0]. Decoding these buffers returns the original value.
        /// </summary>
        private static byte[] GetErrorBufferFromError(int error)
        {
            if (error > 0)
                error = 65536 - error;

            error = Math.Abs(error);
            var highByte = (byte) (error / 256);
            var lowByte = (byte) (error % 256);

            return new[]
            {
                highByte, lowByte
            };
        }

        private static byte[] ParseErrorBuffer(byte[] buffer, Endianness endianness)
        {
            var bufferCopy = new[]
            {
                buffer[1],
                buffer[2]
            };

            if (endianness == Endianness.LittleEndian) Array.Reverse(bufferCopy);

            return bufferCopy;
        }
    }

    /// <summary>
    /// Holds the mutable state of one calibration run. Numbers start at 0 and flags at false, the
    /// two threshold dictionaries start null, and the maneuver lists start empty.
    /// </summary>
    class CalibrationInfo
    {
        internal int SyringeVolumeCl
        {
            get;
            set;
        }

        internal Dictionary<CalibrationRange, double[]> RangeTresholds_L
        {
            get;
            set;
        }

        internal Dictionary<CalibrationRange, int[]> RangeTresholds_cL
        {
            get;
            set;
        }

        internal int CalibrationTargetValueCl
        {
            get;
            set;
        }

        internal int MaxNumOfManeuvers
        {
            get;
            set;
        }

        internal int ManeuversCounter
        {
            get;
            set;
        }

        internal int VolumeChgTreshold
        {
            get;
            set;
        }

        internal float CheckErrorTreshold
        {
            get;
            set;
        }

        internal float CorrectionErrorTreshold
        {
            get;
            set;
        }

        internal Endianness Endianness
        {
            get;
            set;
        }

        internal bool IsCalibration2
        {
            get;
            set;
        }

        /// <summary>
        /// Starts as a zero correction in both directions until it is replaced.
        /// </summary>
        internal CalibrationError FormerDeviceError { get; set; } 
            = new CalibrationError(0,0, Endianness.BigEndian);
        
        internal List<CalibrationManeuver> CalibrationExpTable { get; set; } = new List<CalibrationManeuver>();

        internal List<CalibrationManeuver> CalibrationInsTable { get; set; } = new List<CalibrationManeuver>();
    }

    /// <summary>
    /// Records one maneuver per range. The two subclasses only set the range and its limits, and
    /// they differ by type alone, which marks a maneuver as expiration or inspiration.
    /// </summary>
    abstract class CalibrationManeuver
    {
        internal CalibrationRange Range
        {
            get;
            set;
        }

        internal int RangeLowLimit
        {
            get;
            set;
        }

        internal int RangeUpperLimit
        {
            get;
            set;
        }

        /// <summary>
        /// Starts at 1, unlike the other numeric members, which start at 0.
        /// </summary>
        internal float Weight { get; set; } = 1;

        internal int TotalFlowPointsNumber
        {
            get;
            set;
        }

        internal int LastFlowPointsNumber
        {
            get;
            set;
        }

        internal float Error
        {
            get;
            set;
        }

        /// <summary>
        /// Stays null until a volume is assigned.
        /// </summary>
        internal float? ReachedVolume
        {
            get;
            set;
        }
    }

    class ExpCalibrationManeuver : CalibrationManeuver
    {
        public ExpCalibrationManeuver(CalibrationRange range, int lowLimit, int upperLimit)
        {
            Range = range;
            RangeLowLimit = lowLimit;
            RangeUpperLimit = upperLimit;
        }
    }

    class InspCalibrationManeuver : CalibrationManeuver
    {
        public InspCalibrationManeuver(CalibrationRange range, int lowLimit, int upperLimit)
        {
            Range = range;
            RangeLowLimit = lowLimit;
            RangeUpperLimit = upperLimit;
        }
    }
}
