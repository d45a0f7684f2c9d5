/*
 * Public calibration event payloads, several built from the BradeRio argument types and copying
 * only the fields needed into read-only properties. The flow and result payloads convert incoming
 * data, such as an integer range index into CalibrationRange and correction objects into
 * percentages per direction. Their constructors are internal, so only this assembly creates them.
 */
using System;
using AlvaRo;
using BradeRio;

namespace MidaVik
{
    public class CalibrationFlowArgs
    {
        internal CalibrationFlowArgs(CalibrationFlowsReceivedArgs flowArgs)
        {
            TotalNumberOfFlowPerRange = flowArgs.TotalNumberOfFlowPerRange;
            // The integer index is cast directly to CalibrationRange, so an index with no named
            // member still yields an unnamed enum value and no error.
            Range = (CalibrationRange)flowArgs.RangeIndex;
            MaxNumberOfFlowPerRange =flowArgs.MaxNumberOfFlowPerRange;
            CurrFlowDirection = flowArgs.CurrFlowDirection;
        }

        /// <summary>
        /// Builds the same payload from separate values instead of a received packet.
        /// </summary>
        internal CalibrationFlowArgs(int totalNumberOfFlowPerRange, int rangeIndex, int maxNumberOfFlowPerRange, FlowDirection currFlowDirection)
        {
            TotalNumberOfFlowPerRange = totalNumberOfFlowPerRange;
            Range = (CalibrationRange)rangeIndex;
            MaxNumberOfFlowPerRange = maxNumberOfFlowPerRange;
            CurrFlowDirection = currFlowDirection;
        }

        public int TotalNumberOfFlowPerRange { get; }

        public CalibrationRange Range { get; }

        public int MaxNumberOfFlowPerRange { get; }

        public FlowDirection CurrFlowDirection { get; }
    }

    public class CalibrationVolumeArgs
    {
        internal CalibrationVolumeArgs(CalibrationVolumePacketArgs volumeArgs)
        {
            CurrentVolume_cL = volumeArgs.CurrentVolume_cL;
            CurrFlowDirection = volumeArgs.CurrFlowDirection;
            IsUnderTheTreshold = volumeArgs.IsUnderTheTreshold;
        }

        /// <summary>
        /// Unlike the packet-based overload, this one takes the calibration range explicitly.
        /// </summary>
        internal CalibrationVolumeArgs(int currentVolume_cL, FlowDirection currFlowDirection, CalibrationRange range, bool isUnderTheTreshold)
        {
            CurrentVolume_cL = currentVolume_cL;
            CurrFlowDirection = currFlowDirection;
            Range = range;
            IsUnderTheTreshold = isUnderTheTreshold;
        }

        public int CurrentVolume_cL { get; }

        public FlowDirection CurrFlowDirection { get; }

        public CalibrationRange Range { get; }

        public bool IsUnderTheTreshold { get; }
    }

    public class CalibrationCompleteArgs
    {
        internal CalibrationCompleteArgs(Calibration calibration, TestEndMode testEndMode, bool isCalibrationCheck)
        {
            Calibration = calibration;
            EndMode = testEndMode;
            IsCalibrationCheck = isCalibrationCheck;
        }

        public Calibration Calibration { get; }

        public TestEndMode EndMode { get; }

        public bool IsCalibrationCheck { get; }
    }

    public class CalibrationResultArgs
    {
        /// <summary>
        /// Calls GetErrorPercentage for each flow direction on both the new and the former
        /// correction, giving four floats, and copies the outcome unchanged.
        /// </summary>
        internal CalibrationResultArgs(CalibrationResultsArgs args)
        {
            ExpirationCorrection_Perc = args.ResultingCorrection.GetErrorPercentage(FlowDirection.Expiring);
            InspirationCorrection_Perc = args.ResultingCorrection.GetErrorPercentage(FlowDirection.Inspiring);
            FormerDeviceExpirationCorrection = args.FormerDeviceCorrection.GetErrorPercentage(FlowDirection.Expiring);
            FormerDeviceInspirationCorrection = args.FormerDeviceCorrection.GetErrorPercentage(FlowDirection.Inspiring);
            Outcome = args.Outcome;
        }

        public float ExpirationCorrection_Perc { get; }

        public float InspirationCorrection_Perc { get; }

        public float FormerDeviceExpirationCorrection { get; }

        public float FormerDeviceInspirationCorrection { get; }

        public CalibrationOutcome Outcome { get; }
    }

    public class CalibrationBtpsArgs
    {
        internal CalibrationBtpsArgs(CalibrationBtpsEventArgs args)
        {
            // Keeps only the BTPS value from the source arguments.
            Btps = args.Btps;
        }

        public double Btps { get; }
    }
}
