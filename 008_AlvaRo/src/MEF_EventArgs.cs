/*
 * Defines the payloads handed to event handlers for archive downloads, high-resolution curves,
 * real-time spirometry and oximetry samples, test completion, RFID turbine and Bluetooth
 * discovery, and the calibration steps. Many of them carry an Exception next to their data, so one
 * event can report either success or failure. Convenience constructors fill the unused side with
 * null or an empty list. Most payloads are read-only after construction, while some expose setters
 * so that whoever holds the instance can change it later.
 */
using System;
using System.Collections.Generic;
using BradeRio;

namespace AlvaRo
{
    public class CompleteArchiveArgs : EventArgs
    {
        /// <summary>
        /// The arrays are stored without copying, and Exception is whatever the caller passes,
        /// possibly null.
        /// </summary>
        public CompleteArchiveArgs(byte[] archive, byte[] deviceRawInfo, ushort devicePid, Exception e)
        {
            Archive = archive;
            Exception = e;
            DeviceRawInfo = deviceRawInfo;
            DevicePid = devicePid;
        }

        public byte[] Archive { get; }
        public Exception Exception { get; }
        public byte[] DeviceRawInfo { get; }
        public ushort DevicePid { get; }
    }

    public class CompleteHrPointsEventArgs : EventArgs
    {
        public CompleteHrPointsEventArgs(List<HrCurvePointSpiro> points, Exception exception)
        {
            Points = points;
            Exception = exception;
        }

        /// <summary>
        /// This is the success form, so Exception is null.
        /// </summary>
        public CompleteHrPointsEventArgs(List<HrCurvePointSpiro> points) : this(points, null)
        {
        }

        /// <summary>
        /// This is the failure form: Points is an empty list rather than null, so handlers can
        /// iterate it without checking.
        /// </summary>
        public CompleteHrPointsEventArgs(Exception exception) : this(new List<HrCurvePointSpiro>(), exception)
        {
        }

        public List<HrCurvePointSpiro> Points { get; }
        public Exception Exception { get; }
    }

    public class CompleteHrBytesEventArgs : EventArgs
    {
        public CompleteHrBytesEventArgs(List<byte> vtBytes, List<byte> ftBytes, Exception exception)
        {
            VtBytes = vtBytes;
            FtBytes = ftBytes;
            Exception = exception;
        }

        /// <summary>
        /// This is the success form, so Exception is null.
        /// </summary>
        public CompleteHrBytesEventArgs(List<byte> vtBytes, List<byte> ftBytes) : this(vtBytes, ftBytes, null)
        {
        }

        /// <summary>
        /// This is the failure form: both byte lists are empty rather than null.
        /// </summary>
        public CompleteHrBytesEventArgs(Exception exception) : this(new List<byte>(), new List<byte>(), exception)
        {
        }

        public List<byte> VtBytes { get; }
        public List<byte> FtBytes { get; }
        public Exception Exception { get; }
    }

    public class ErrorsArgs : EventArgs
    {
        public ErrorsArgs(Exception e)
        {
            Exception = e;
        }

        public Exception Exception { get; }
    }

    public class FV_CurvePointArgs : EventArgs
    {
        public FV_CurvePointArgs(float flow, float volume)
        {
            Flow = flow;
            Volume = volume;
        }

        public float Flow { get; }
        public float Volume { get; }
    }

    public class VT_CurvePointArgs : EventArgs
    {
        public VT_CurvePointArgs(double time, double volume)
        {
            Time = time;
            Volume = volume;
        }

        public double Time { get; }
        public double Volume { get; }
    }

    public class TestCompleteArgs : EventArgs
    {
        /// <summary>
        /// With this constructor, RealTimeTestType keeps the default value of TestType. Use the
        /// other constructor when a real-time test type applies.
        /// </summary>
        public TestCompleteArgs(byte[] results, byte[] realTimeCurve, TestEndMode completionType, byte[] deviceRawInfo, 
            ushort devicePid, Exception e)
        {
            Results = results;
            RealTimeCurve = realTimeCurve;
            CompletionType = completionType;
            Exception = e;
            DeviceRawInfo = deviceRawInfo;
            DevicePid = devicePid;
        }
        
        public TestCompleteArgs(byte[] results, byte[] realTimeCurve, TestType realTimeTestType, TestEndMode completionType, 
            byte[] deviceRawInfo, ushort devicePid, Exception e)
        {
            Results = results;
            RealTimeCurve = realTimeCurve;
            CompletionType = completionType;
            Exception = e;
            RealTimeTestType = realTimeTestType;
            DeviceRawInfo = deviceRawInfo;
            DevicePid = devicePid;
        }

        public byte[] Results { get; }
        public Exception Exception { get; }
        public byte[] RealTimeCurve { get; }
        public TestEndMode CompletionType { get; }
        public TestType RealTimeTestType { get; }
        public byte[] DeviceRawInfo { get; }
        public ushort DevicePid { get; }
    }

    public class SpirometryTimerArgs : EventArgs
    {
        public SpirometryTimerArgs(TimerAction timerAction)
        {
            TimerAction = timerAction;
        }

        /// <summary>
        /// This setter is public, so any holder of the instance can change the action after the
        /// event is raised.
        /// </summary>
        public TimerAction TimerAction { get; set; }
    }

    public class PlateauOrFet15IndicatorArgs : EventArgs
    {
        public PlateauOrFet15IndicatorArgs(PlateauOrFet15Indicator indicator)
        {
            Indicator = indicator;
        }

        public PlateauOrFet15Indicator Indicator { get; set; }
    }
    
    public class RfidTurbineInfoEventArgs : EventArgs
    {
        public RfidTurbineInfoEventArgs(TurbineType turbineType, int testsNumber)
        {
            TurbineType = turbineType;
            TestsNumber = testsNumber;
        }

        /// <summary>
        /// Both members have public setters, so they can be changed after construction.
        /// </summary>
        public TurbineType TurbineType { get; set; }

        public int TestsNumber { get; set; }
    }

    public class CalibrationRealTimeCompleteArgs : EventArgs
    {
        /// <summary>
        /// Sets only the end mode. Results, CurvePoints and the threshold dictionary stay null,
        /// SyringeVolume_cL is 0 and IsCalibrationCheck is false.
        /// </summary>
        public CalibrationRealTimeCompleteArgs(TestEndMode realTimeAcquisitionEndMode)
        {
            RealTimeAcquisitionEndMode = realTimeAcquisitionEndMode;
        }

        public CalibrationRealTimeCompleteArgs(byte[] results, byte[] curvePoints, TestEndMode realTimeAcquisitionEndMode,
            Dictionary<CalibrationRange, double[]> calibrationRangeTresholds, int syringeVolume_cl, bool isCalibrationCheck) :
            this(realTimeAcquisitionEndMode)
        {
            Results = results;
            CurvePoints = curvePoints;
            CalibrationRangeTresholds = calibrationRangeTresholds;
            SyringeVolume_cL = syringeVolume_cl;
            IsCalibrationCheck = isCalibrationCheck;
        }

        public byte[] Results { get; }
        public byte[] CurvePoints { get; }
        public TestEndMode RealTimeAcquisitionEndMode { get; }
        public Dictionary<CalibrationRange, double[]> CalibrationRangeTresholds { get; }
        public int SyringeVolume_cL { get; }
        public bool IsCalibrationCheck { get; }
    }

    /// <summary>
    /// Although it derives from EventArgs, every member is settable. Properties holds the same
    /// dictionary that was passed in, not a copy.
    /// </summary>
    public class BLEDeviceAdvertisement : EventArgs
    {
        public string Id { get; set; }

        public ulong Address { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsDefault { get; set; }

        public string Name { get; set; }

        public bool IsPaired { get; set; }

        public bool IsConnected { get; set; }

        public string Kind { get; set; }

        public Dictionary<string, object> Properties { get; set; }

        public int SignalStrength { get; set; }

        public BLEDeviceAdvertisement(string id, ulong address, bool isEnabled, bool isDefault, string name,
            bool isPaired, bool isConnected, string kind, Dictionary<string, object> properties,
            int signalStrength)
        {
            Id = id;
            Address = address;
            IsEnabled = isEnabled;
            IsDefault = isDefault;
            Name = name;
            IsPaired = isPaired;
            IsConnected = isConnected;
            Kind = kind;
            Properties = properties;
            SignalStrength = signalStrength;
        }
    }

    public class OximetryCurvePointArgs : EventArgs
    {
        public OximetryCurvePointArgs(DateTime time, int spO2, int signal)
        {
            Time = time;
            SpO2 = spO2;
            Signal = signal;
        }

        public DateTime Time { get; }
        public int SpO2 { get; }
        public int Signal { get; }
    }

    public class HeartRateCurvePointArgs : EventArgs
    {
        public HeartRateCurvePointArgs(DateTime time, int heartRate, int signal)
        {
            Time = time;
            HeartRate = heartRate;
            Signal = signal;
        }

        public DateTime Time { get; }
        public int HeartRate { get; }
        public int Signal { get; }
    }

    public class OximetryTestCompleteArgs : EventArgs
    {
        public OximetryTestCompleteArgs(byte[] results, Exception e)
        {
            Results = results;
            Exception = e;
        }

        public byte[] Results { get; }
        public Exception Exception { get; }
    }

    public class CalibrationBtpsEventArgs : EventArgs
    {
        public CalibrationBtpsEventArgs(double btps)
        {
            Btps = btps;
        }

        public double Btps { get; }
    }

    /// <summary>
    /// There is no constructor, so the raiser fills it with an object initializer, and any member
    /// it leaves unset keeps its default.
    /// </summary>
    public class CalibrationChangePhaseArgs : EventArgs
    {
        public CalibrationRange ComputedRange { get; set; }

        public float InspirationVolume { get; set; }

        public float ExhalationVolume { get; set; }

        public bool IsCalibrationStarting { get; set; } 
    }

    public class CalibrationOnReachedRangeVolumeArgs : EventArgs
    {
        public FlowDirection FlowDirection { get; set; }

        public float Volume { get; set; }

        public CalibrationRange Range { get; set; }

        /// <summary>
        /// This is nullable and stays null unless the raiser sets it.
        /// </summary>
        public CalibrationReachedVolumeError? Error { get; set; }
    }

    public class CalibrationResultsArgs : EventArgs
    {
        /// <summary>
        /// Leaves both corrections and both volume dictionaries null, and Outcome at its enum
        /// default.
        /// </summary>
        public CalibrationResultsArgs()
        {
        }

        internal CalibrationResultsArgs(CalibrationError resultingCorrection,
            CalibrationError formerDeviceCorrection,
            Dictionary<CalibrationRange, double> expirationVolumes, Dictionary<CalibrationRange, double> inspirationVolumes)
        {
            ResultingCorrection = resultingCorrection;
            FormerDeviceCorrection = formerDeviceCorrection;
            ExpirationVolumes = expirationVolumes;
            InspirationVolumes = inspirationVolumes;
        }

        public CalibrationError ResultingCorrection { get; }

        public CalibrationError FormerDeviceCorrection { get; }

        /// <summary>
        /// No constructor takes the outcome, so it is set after construction, and only code inside
        /// the assembly can set it.
        /// </summary>
        public CalibrationOutcome Outcome { get; internal set; }

        public Dictionary<CalibrationRange, double> ExpirationVolumes { get; }

        public Dictionary<CalibrationRange, double> InspirationVolumes { get; }

        /// <summary>
        /// No constructor sets this, so callers assign it after construction.
        /// </summary>
        public bool IsCalibrationCheck { get; set; }
    }

    public class CalibrationVolumePacketArgs : EventArgs
    {
        /// <summary>
        /// The third argument is stored as IsUnderTheTreshold.
        /// </summary>
        public CalibrationVolumePacketArgs(int currentVolume_cL, FlowDirection currFlowDirection, bool isOutOfTheTreshold)
        {
            CurrentVolume_cL = currentVolume_cL;
            CurrFlowDirection = currFlowDirection;
            IsUnderTheTreshold = isOutOfTheTreshold;
        }

        public int CurrentVolume_cL { get; }

        public FlowDirection CurrFlowDirection { get; }

        public bool IsUnderTheTreshold { get; }
    }

    public class CalibrationFlowsReceivedArgs : EventArgs
    {
        public CalibrationFlowsReceivedArgs(int totalNumberOfFlowPerRange, int rangeIndex, int maxNumberOfFlowPerRange, FlowDirection currFlowDirection)
        {
            TotalNumberOfFlowPerRange = totalNumberOfFlowPerRange;
            RangeIndex = rangeIndex;
            MaxNumberOfFlowPerRange = maxNumberOfFlowPerRange;
            CurrFlowDirection = currFlowDirection;
        }

        public int TotalNumberOfFlowPerRange { get; }

        public int RangeIndex { get; }

        public int MaxNumberOfFlowPerRange { get; }

        public FlowDirection CurrFlowDirection { get; }
    }
}
