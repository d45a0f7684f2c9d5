/*
 * Maps a bound value to a resource key through each subclass's GetResourceName, and the shared
 * base class returns the object stored under that key in the application resources. The three
 * acceptability converters pick a solid brush, a "10" brush variant or a vector image for the same
 * color. StringToResourceConverter uses the bound string itself as the key.
 */
using System.Windows;
using System.Windows.Data;
using System;
using System.Globalization;
using DrataRa.Enums;

namespace DrataRa.Views.Converters;

public class AcceptabilityPopupColorBrushConverter : BaseResourceConverter<AcceptabilityPopupColor>
{
    /// <summary>
    /// The switch lists only Red, Yellow and Green, so any other value throws
    /// SwitchExpressionException. Yellow maps to the orange keys.
    /// </summary>
    public override string GetResourceName(AcceptabilityPopupColor value, string parameter) =>
        value switch
        {
            AcceptabilityPopupColor.Red => "RedAcceptabilityBrush",
            AcceptabilityPopupColor.Yellow => "OrangeAcceptabilityBrush",
            AcceptabilityPopupColor.Green => "GreenAcceptabilityBrush"
        };

}

public class AcceptabilityPopupColorBrush10Converter : BaseResourceConverter<AcceptabilityPopupColor>
{
    public override string GetResourceName(AcceptabilityPopupColor value, string parameter) =>
        value switch
        {
            AcceptabilityPopupColor.Red => "RedAcceptabilityBrush10",
            AcceptabilityPopupColor.Yellow => "OrangeAcceptabilityBrush10",
            AcceptabilityPopupColor.Green => "GreenAcceptabilityBrush10"
        };
}

public class AcceptabilityPopupImageConverter : BaseResourceConverter<AcceptabilityPopupColor>
{
    public override string GetResourceName(AcceptabilityPopupColor value, string parameter) =>
        value switch
        {
            AcceptabilityPopupColor.Red => "AcceptabilityRedVectorImage",
            AcceptabilityPopupColor.Yellow => "AcceptabilityOrangeVectorImage",
            AcceptabilityPopupColor.Green => "AcceptabilityGreenVectorImage"
        };
}

public abstract class BaseResourceConverter<T> : IValueConverter
{
    /// <summary>
    /// Returning null skips the lookup and makes Convert return null.
    /// </summary>
    public abstract string? GetResourceName(T value, string parameter);

    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Unboxing to T throws if the value is not a T, and throws on null when T is a
        // non-nullable value type. The parameter must be null or a string.
        string? resourceName = GetResourceName((T)value, (string)parameter);

        return resourceName == null
            ? null
            : GetResourceFromName(resourceName);
    }

    /// <summary>
    /// Conversion works one way only, so a two-way binding through these converters throws on
    /// write-back.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    private object? GetResourceFromName(string resourceName)
    {
        // A key with no entry gives null.
        return Application.Current.Resources[resourceName];
    }
}

public class StringToResourceConverter : BaseResourceConverter<string>
{
    public override string? GetResourceName(string value, string parameter) => value;
}
