/*
 * Passes values through unchanged toward the view. On the way back it drops every decimal
 * separator after the first and parses the text as a double in the current culture; text that does
 * not parse gives null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace DrataRa.Views.Converters;

public class FloatToStringConverter : IValueConverter
{
    /// <summary>
    /// Filled on first use and kept for the life of the instance, so later culture changes are not
    /// picked up.
    /// </summary>
    private char? _decimalSeparator;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }

    public object? ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A non-string value throws here.
        string str = (string)value;

        if (!double.TryParse(SanitizeString(str), out double result))
            return null;
        
        return result;
    }

    private char GetDecimalSeparator()
    {
#pragma warning disable CA1508
        _decimalSeparator ??= CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
#pragma warning restore CA1508

        return _decimalSeparator.Value;
    }

    private string SanitizeString(string value)
    {
        int decimalSeparators =
            value.Count(c => c == GetDecimalSeparator());

        if (decimalSeparators <= 1)
            return value;

        int firstDecimalSeparator = value.IndexOf(GetDecimalSeparator());
        string original = value;

        // Walks backward from the end so that each removal leaves the earlier indexes unchanged.
        // With '.' as the separator, "1.2.3" becomes "1.23".
        for (int i = original.Length - 1; i > firstDecimalSeparator; i--)
        {
            if (original[i] == GetDecimalSeparator())
                value = value.Remove(i, 1);
        }

        return value;
    }
}
