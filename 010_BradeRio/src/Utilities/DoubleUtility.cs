namespace BradeRio.Utilities;

/// <summary>
///     Utilities for double type.
/// </summary>
public static class DoubleUtility
{
    /// <summary>
    ///     Normalizes the specified min value.
    /// </summary>
    /// <param name="minValue">The minimum value.</param>
    /// <param name="maxValue">The maximum value.</param>
    /// <param name="number">The number.</param>
    /// <returns>True a normalization has been performed; false otherwise</returns>
    public static bool Normalize(double minValue, double maxValue, ref double number)
    {
        // normalizes negative values in number
        if (number < minValue)
        {
            number = minValue;
            return true;
        }

        // normalizes over max values in number
        if (number > maxValue)
        {
            number = maxValue;
            return true;
        }

        return false;
    }
}
