/*
 * Holds fixed calibration data: parameter codes to drop, two tables of per-range bounds, and a
 * default sea-level barometric pressure.
 */
namespace BradeRio.Utilities;

using System.Collections.Generic;

public static class ValneviaCalibrationConstants
{
    /// <summary>
    /// This is internal, so it is visible only inside this assembly.
    /// </summary>
    internal static readonly ParameterCode[] ParametersToBeRemoved =
    [
        ParameterCode.FREE, ParameterCode.PEFF ,ParameterCode.FVVC, ParameterCode.FVV1, ParameterCode.FEV6FVC, ParameterCode.PEF_Lm,
        ParameterCode.PIF_Lm, ParameterCode.FEV6FVC, ParameterCode.IT, ParameterCode.FVVC2, ParameterCode.FVVC2, ParameterCode.PEFF2,
        ParameterCode.FVV6, ParameterCode.FVV62, ParameterCode.VCC2, ParameterCode.TPEF, ParameterCode.FEV7585, ParameterCode.EI, ParameterCode.RFEV,
        ParameterCode.VTTI, ParameterCode.DTPEF, ParameterCode.T0_EXP, ParameterCode.FVV12
    ];

    /// <summary>
    /// Each array holds a lower bound, then an upper bound. Neighbouring ranges share a boundary,
    /// such as 4.0 for Slow and Medium.
    /// </summary>
    public static readonly Dictionary<CalibrationRange, double[]> Ats2019CalibrationRangesThresholdsLs = new()
    {
        { CalibrationRange.Slow, new[] { 0.5, 4.0 } },
        { CalibrationRange.Medium, new[] { 4.0, 8.0 } },
        { CalibrationRange.Fast, new[] { 8.0, 12.0 } }
    };

    /// <summary>
    /// Slow runs from 0.005 to 0.8. This table leaves gaps between 0.8 and 2.0 and between 4.0 and
    /// 5.0.
    /// </summary>
    public static readonly Dictionary<CalibrationRange, double[]> Calibration2RangesThresholdsLs = new()
    {
        { CalibrationRange.Slow, new[] { 5 / 1000.0, 800 / 1000.0 } },
        { CalibrationRange.Medium, new[] { 2.0, 4.0 } },
        { CalibrationRange.Fast, new[] { 5.0, 16.0 } }
    };

    /// <summary>
    /// 760 mmHg is standard atmospheric pressure at sea level.
    /// </summary>
    public const double DefaultBarometricPressureAtSeaLevelMmgh = 760.0;
}
