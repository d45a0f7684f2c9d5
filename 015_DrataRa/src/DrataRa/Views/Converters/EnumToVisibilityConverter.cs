/*
 * Four converters compare the integer form of a value with an integer parameter and pick a
 * Visibility. The first two show the element on a match and otherwise collapse or hide it; the
 * last two invert that.
 */
using System.Windows;

namespace DrataRa.Views.Converters
{
    public class EnumToVisibilityConverter : BaseConverter
    {
        public override object? Convert(object? value, object? parameter)
        {
            // Convert.ToInt32 turns an enum into its numeric value and turns null into 0, so a
            // null value matches a parameter of 0. The parameter must unbox to int, so a null or
            // string parameter throws.
            if (System.Convert.ToInt32(value) == (int)parameter!)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }
    }

    public class EnumToHiddenVisibilityConverter : BaseConverter
    {
        public override object? Convert(object? value, object? parameter)
        {
            if (System.Convert.ToInt32(value) == (int)parameter!)
            {
                return Visibility.Visible;
            }
            // Hidden keeps the element's layout space, whereas Collapsed in the first converter
            // frees it.
            return Visibility.Hidden;
        }
    }

    public class EnumToInvertedVisibilityConverter : BaseConverter
    {
        public override object? Convert(object? value, object? parameter)
        {
            if (System.Convert.ToInt32(value) == (int)parameter!)
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }
    }

    public class EnumToInvertedHiddenVisibilityConverter : BaseConverter
    {
        public override object? Convert(object? value, object? parameter)
        {
            if (System.Convert.ToInt32(value) == (int)parameter!)
            {
                return Visibility.Hidden;
            }
            return Visibility.Visible;
        }
    }
}
