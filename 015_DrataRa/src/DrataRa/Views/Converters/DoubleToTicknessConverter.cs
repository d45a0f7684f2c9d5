/*
 * Turns a nullable double into a left-only margin and gives zero thickness for null.
 */
using System.Windows;
using System.Windows.Data;

namespace DrataRa.Views.Converters;

[ValueConversion(typeof(double?), typeof(Thickness))]
public class DoubleToTicknessConverter : BaseConverter
{
    public override object Convert(object? value, object? parameter)
    {
        double? val = (double?)value;

        if (val != null)
        {
            // Example: 1 gives 266*(8-4)/8 = 133, 5 gives 0, and values above 5 give a negative
            // left margin.
            return new Thickness((266 * (8 - (3 + val.Value))) / 8, 0, 0, 0);
        }
        else
        {
            return new Thickness(0, 0, 0, 0);
        }
    }
}
