/*
 * Scales a colon-separated margin pattern given in the parameter by the bound value to build a
 * Thickness.
 */
using System;
using System.Windows;

namespace DrataRa.Views.Converters;

public class PercentageToMarginConverter : BaseConverter
{
    public override object Convert(object value , object parameter)
    {
        // The parameter must be a string. One number scales all four sides, two give the
        // horizontal and vertical margins, and four give left, top, right and bottom; any other
        // count throws. Example: value 0.5 with "10:20" gives 5,10,5,10.
        string[] splittedParameter = (parameter as string).Split(':');
        double valueDouble = ConvertToInvariantDouble(value);

        switch (splittedParameter.Length)
        {
            case 1:
                return new Thickness(ConvertToInvariantDouble(parameter) * valueDouble);
            case 2:
                double xMargin = ConvertToInvariantDouble(splittedParameter[0]) * valueDouble;
                double yMargin = ConvertToInvariantDouble(splittedParameter[1]) * valueDouble;
                return new Thickness(xMargin, yMargin, xMargin, yMargin);
            case 4:
                double leftMargin = ConvertToInvariantDouble(splittedParameter[0]) * valueDouble;
                double topMargin = ConvertToInvariantDouble(splittedParameter[1]) * valueDouble;
                double rightMargin = ConvertToInvariantDouble(splittedParameter[2]) * valueDouble;
                double bottomMargin = ConvertToInvariantDouble(splittedParameter[3]) * valueDouble;
                return new Thickness(leftMargin, topMargin, rightMargin, bottomMargin);
            default:
                throw new Exception();
        }
    }
}
