/*
 * Report whether a string is null, empty or whitespace only, and the negation of that, so "  "
 * counts as empty. A non-string value throws on the cast.
 */
using System;


namespace DrataRa.Views.Converters;

public class StringNullOrEmptyToBooleanConverter : BaseConverter
{
    public override object Convert(object value, object parameter)
    {
        return string.IsNullOrWhiteSpace((string)value);
    }
}


public class StringNullOrEmptyToInvertedBooleanConverter : BaseConverter
{
    public override object Convert(object value, object parameter)
    {
        return !string.IsNullOrWhiteSpace((string)value);
    }
}
