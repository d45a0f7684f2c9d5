/*
 * Maps a flow direction to its one-byte calibration identifier.
 */
using BradeRio;

namespace AlvaRo;

internal static class FlowDirectionExtensions
{
    internal static byte GetCalibrationIdentifier(this FlowDirection flowDirection)
    {
        switch (flowDirection)
        {
            case FlowDirection.Expiring:
                return 0xFE;
            case FlowDirection.Inspiring:
                return 0xFD;
            // Any other direction, including values outside the named members, yields zero.
            default:
                return 0x00;
        }
    }
}
