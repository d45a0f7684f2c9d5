/*
 * Picks a brush for a test row from a pair of flags, using the converter parameter to name which
 * brush is wanted (background, foreground, value foreground or black foreground). When the value
 * is not a pair, a fixed fallback brush is chosen for the same parameter. Converting back is not
 * supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace DrataRa.Views.Converters;

[ValueConversion(typeof(Tuple<bool, bool>), typeof(Brush))]
public class BoolsToBrushConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        Tuple<bool, bool> correcto = null;
        var brushing = BrushingControl.None;
        // Enum.TryParse matches the parameter's text against the member names. If parsing fails,
        // brushing holds the enum's default value and the code skips to the fallback switch below.
        if (Enum.TryParse(parameter?.ToString(), out brushing) && value is Tuple<bool, bool>)
        {
            correcto = value as Tuple<bool, bool>;
            // Item1 picks between two brushes, and for the background Item2 also counts. For
            // example, (true, false) gives WhiteBrush, (true, true) gives SecondGrayBrush, and
            // (false, anything) gives FirstBlueBrush.
            return brushing switch
            {
                BrushingControl.None => null,
                BrushingControl.selectedTestlBackGround => correcto.Item1
                    ? !correcto.Item2 ? ResourcesUtility.WhiteBrush : ResourcesUtility.SecondGrayBrush
                    : ResourcesUtility.FirstBlueBrush,
                BrushingControl.selectedTestForeGround => correcto.Item1
                    ? ResourcesUtility.SixthGrayBrush
                    : ResourcesUtility.WhiteBrush,
                BrushingControl.selectedTestValueForeGround => correcto.Item1
                    ? ResourcesUtility.FifthGrayBrush
                    : ResourcesUtility.WhiteBrush,
                BrushingControl.selectedTestBlackForeGround => correcto.Item1
                    ? ResourcesUtility.BlackBrush
                    : ResourcesUtility.WhiteBrush,
                _ => null
            };
        }
        // Reached when the value is not a Tuple<bool, bool> or the parameter did not parse. Each
        // kind then gets the brush it would have when Item1 is true, except the background, which
        // becomes transparent.
        return brushing switch
        {
            BrushingControl.None => null,
            BrushingControl.selectedTestlBackGround => ResourcesUtility.TransparentBrush,
            BrushingControl.selectedTestForeGround => ResourcesUtility.SixthGrayBrush,
            BrushingControl.selectedTestValueForeGround => ResourcesUtility.FifthGrayBrush,
            BrushingControl.selectedTestBlackForeGround => ResourcesUtility.BlackBrush,
            _ => null
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
