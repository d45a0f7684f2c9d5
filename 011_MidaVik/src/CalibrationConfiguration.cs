/*
 * Holds the settings for a calibration check or correction: syringe volume, allowed volume change
 * between manoeuvres, manoeuvre limit, error thresholds and per-range flow thresholds. The shorter
 * constructors chain toward the seven-argument one and fill in defaults: 15 percent, 20
 * manoeuvres, 3 and 9 percent, and the Ats2019 range table. All values are fixed at construction
 * except the check flag and the switch made by SetAsCalibration2.
 */
using BradeRio;
using BradeRio.Utilities;
using System.Collections.Generic;

namespace MidaVik {
    public class CalibrationConfiguration {
        public CalibrationConfiguration(TurbineType turbineType, int syringeVolumeInLiters) : this(turbineType, syringeVolumeInLiters, 15, 20) { }
        public CalibrationConfiguration(TurbineType turbineType, int syringeVolumeInLiters, int volumeChgPercentTreshold) : this(turbineType, syringeVolumeInLiters, volumeChgPercentTreshold, 20) { }
        public CalibrationConfiguration(TurbineType turbineType, int syringeVolumeInLiters, int volumeChgPercentTreshold, int maxNumOfManeuvers) : this(turbineType, syringeVolumeInLiters, volumeChgPercentTreshold, maxNumOfManeuvers, 3f, 9f) { }
        /// <summary>
        /// Chains to the seven-argument constructor to get the default range table. Its body then
        /// assigns the supplied error thresholds over the values that call set.
        /// </summary>
        public CalibrationConfiguration(TurbineType turbineType, int syringeVolumeInLiters, int volumeChgPercentTreshold, int maxNumOfManeuvers, float calibrationCheckErrorTreshold, float calibrationCorrectionErrorTreshold) : this(turbineType, syringeVolumeInLiters, volumeChgPercentTreshold, maxNumOfManeuvers, 3f, 9f, null) {
            TurbineType = turbineType;
            SyringeVolumeInLiters = syringeVolumeInLiters;
            VolumeChgPercentTreshold = volumeChgPercentTreshold;
            MaxNumOfManeuvers = maxNumOfManeuvers;
            CalibrationCheckErrorTreshold = calibrationCheckErrorTreshold;
            CalibrationCorrectionErrorTreshold = calibrationCorrectionErrorTreshold;
        }
        public CalibrationConfiguration(TurbineType turbineType, int syringeVolumeInLiters, int volumeChgPercentTreshold, int maxNumOfManeuvers, float calibrationCheckErrorTreshold, float calibrationCorrectionErrorTreshold, Dictionary<CalibrationRange, double[]> calibrationRangeFlowTresholdsLitersPerSecond) {
            TurbineType = turbineType;
            SyringeVolumeInLiters = syringeVolumeInLiters;
            VolumeChgPercentTreshold = volumeChgPercentTreshold;
            MaxNumOfManeuvers = maxNumOfManeuvers;
            CalibrationCheckErrorTreshold = calibrationCheckErrorTreshold;
            CalibrationCorrectionErrorTreshold = calibrationCorrectionErrorTreshold;
            // Passing null selects the shared Ats2019 table. Otherwise the caller's dictionary is
            // stored by reference, so later edits to it show through here.
            CalibrationRangeThresholdsLitersPerSecond = calibrationRangeFlowTresholdsLitersPerSecond ?? ValneviaCalibrationConstants.Ats2019CalibrationRangesThresholdsLs;
        }

        private readonly bool _isCalibration2;

        /// <summary> Turbine type </summary>
        public TurbineType TurbineType { get; }

        /// <summary> Syringe volume in Liters </summary>
        public int SyringeVolumeInLiters { get; }

        /// <summary> Allowed deviation of [+-] volume change allowed between two manoeuvers </summary>
        public int VolumeChgPercentTreshold { get; }

        /// <summary> Maximum number of manoeuvers for Calibration Check / Calibration Correction command </summary>
        public int MaxNumOfManeuvers { get; }

        /// <summary> Calibration Check error treshold in % (if pass/no pass condition is not reached) </summary>
        public float CalibrationCheckErrorTreshold { get; }

        /// <summary> Calibration Correction error treshold in % (if pass/no pass condition is not reached) </summary>
        public float CalibrationCorrectionErrorTreshold { get; }

        /// <summary> True if calibration check was requested </summary>
        public bool IsCalibrationCheck { get; set; }

        /// <summary> True if calibration 2 was requested </summary>
        public bool IsCalibration2 { get; private set; }

        /// <summary>
        /// Maps each CalibrationRange to its flow thresholds in liters per second. It starts as the
        /// constructor's table and changes only through SetAsCalibration2.
        /// </summary>
        public Dictionary<CalibrationRange, double[]> CalibrationRangeThresholdsLitersPerSecond { get; private set; }

        /// <summary>
        /// Irreversible: replaces the range table with the Calibration2 constants, whatever table
        /// was passed in, and sets IsCalibration2.
        /// </summary>
        public void SetAsCalibration2() {
            CalibrationRangeThresholdsLitersPerSecond = ValneviaCalibrationConstants.Calibration2RangesThresholdsLs;
            IsCalibration2 = true;
        }
    }
}
