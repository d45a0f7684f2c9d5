/*
 * Holds shared constants for the BradeRio namespace. These are a standard sea-level barometric
 * pressure of 760 mmHg, an internal list of parameter codes marked for removal, and a table
 * mapping each calibration range to a two-element array of lower and upper flow bounds in L/s. The
 * ranges meet end to end: Slow ends at 4.000 where Medium begins, and Medium ends at 8.000 where
 * Fast begins, so together they span 0.500 to 12.000.
 */
using System.Collections.Generic;

namespace BradeRio
{
    /// <summary>
    /// Being static, the class cannot be instantiated; its members are read through the type name.
    /// </summary>
    public static class BradeRioConstants
    {
        /// <summary>
        /// Sea level pressure in mmHg<br/>
        /// According to https://en.wikipedia.org/wiki/Atmospheric_pressure Standard atmospheric pressure
        /// </summary>
        public const double DefaultBarometricPressureAtSeaLevelMmgh = 760;

        /// <summary>
        /// Only the array reference is readonly, so code in the same assembly can still overwrite
        /// its elements.
        /// </summary>
        internal static readonly ParameterCode[] ParametersToBeRemoved = new[]
        {
            ParameterCode.FREE,
            ParameterCode.PEFF,
            ParameterCode.FVVC,
            ParameterCode.FVV1,
            ParameterCode.FEV6FVC,
            ParameterCode.PEF_Lm,
            ParameterCode.PIF_Lm,
            ParameterCode.FEV6FVC,
            ParameterCode.IT,
            ParameterCode.FVVC2,
            ParameterCode.FVVC2,
            ParameterCode.PEFF2,
            ParameterCode.FVV6,
            ParameterCode.FVV62,
            ParameterCode.VCC2,
            ParameterCode.TPEF,
            ParameterCode.FEV7585,
            ParameterCode.EI,
            ParameterCode.RFEV,
            ParameterCode.VTTI,
            ParameterCode.DTPEF,
            ParameterCode.T0_EXP,
            ParameterCode.FVV12,
        };

        /// <summary>
        /// Calibration range thresholds in L/s according to ATS 2019
        /// </summary>
        public static readonly Dictionary<CalibrationRange, double[]> Ats2019CalibrationRangesTresholds_Ls = new Dictionary<CalibrationRange, double[]> {
            {CalibrationRange.Slow, new double[]{0.500, 4.000}},
            {CalibrationRange.Medium, new double[]{4.000, 8.000}},
            {CalibrationRange.Fast, new double[]{8.000, 12.000}}
        };

    }
}
