/*
 * Both methods map a reading to the index of the first calibration table entry whose inclusive
 * RangeLowLimit to RangeUpperLimit span covers its absolute value. They differ in scaling and in
 * the value returned when nothing matches.
 */
namespace AlvaRo
{
    using System;
    using System.Collections.Generic;

    internal static class CalibrationUtility
    {
        internal static int GetCalibrationRange(float value, List<CalibrationManeuver> calibrationTable)
        {
            // The value is scaled by 100 and rounded, e.g. -1.234 gives 123. With no match, index
            // 0 is returned, whereas the Spirometry2 variant uses the value unscaled and returns
            // -1.
            var intValue = Convert.ToInt32(value * 100);
            intValue = Math.Abs(intValue);
            for (var i = 0; i < calibrationTable.Count; i++)
            {
                if (intValue >= calibrationTable[i].RangeLowLimit && intValue <= calibrationTable[i].RangeUpperLimit)
                {
                    return i;
                }
            }

            return 0;
        }

        internal static short GetCalibrationRangeForSpirometry2(float value, List<CalibrationManeuver> calibrationTable)
        {
            var intValue = Convert.ToInt32(value);
            intValue = Math.Abs(intValue);
            for (short i = 0; i < calibrationTable.Count; i++)
            {
                if (intValue >= calibrationTable[i].RangeLowLimit && intValue <= calibrationTable[i].RangeUpperLimit)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
