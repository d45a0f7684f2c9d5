using System;
using System.Globalization;
using System.Windows.Data;


namespace DrataRa.Views.Converters;

/// <summary>
///     Base implementation of an IValueConverter, providing a number of useful subroutines.
/// </summary>
public abstract class BaseConverter : IValueConverter
{
    public abstract object Convert(object value, object parameter);

    public virtual object ConvertBack(object value, object parameter)
    {
        return null;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Convert(value, parameter);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return ConvertBack(value, parameter);
    }

    protected double ConvertToInvariantDouble(object obj)
    {
        return System.Convert.ToDouble(obj, CultureInfo.InvariantCulture);
    }
}

/// <summary>
///     Generic (type-safe) version of BaseConverter.
/// </summary>
/// <typeparam name="TInput">The input type of the Convert function.</typeparam>
/// <typeparam name="TOutput">The output type of the Convert function.</typeparam>
public abstract class BaseConverter<TInput, TOutput> : IValueConverter
{
    public abstract TOutput Convert(TInput value, object parameter);

    public virtual TInput ConvertBack(TOutput value, object parameter)
    {
        return default(TInput);
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Convert((TInput)value, parameter);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return ConvertBack((TOutput)value, parameter);
    }
}
