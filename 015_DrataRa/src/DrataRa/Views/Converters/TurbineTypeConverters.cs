/*
 * Map a turbine type to the resource key of its image, with one set of keys carrying an RFID
 * suffix, for the resource base class to look up.
 */
using BradeRio;
using System.Windows;

namespace DrataRa.Views.Converters;

public class TurbineTypeRfidToBitmapConverter : BaseResourceConverter<TurbineType>
{
    /// <summary>
    /// Unlisted types give null, so the base class returns null without a lookup instead of
    /// throwing.
    /// </summary>
    public override string? GetResourceName(TurbineType value, string parameter) =>
        value switch
        {
            TurbineType.Reusable => "ReusableTurbineRFID",
            TurbineType.Disposable => "DisposableTurbineRFID",
            _ => null
        };
}

public class TurbineTypeToBitmapConverter : BaseResourceConverter<TurbineType>
{
    public override string? GetResourceName(TurbineType value, string parameter) =>
        value switch
        {
            TurbineType.Reusable => "ReusableTurbine",
            TurbineType.Disposable => "DisposableTurbine",
            _ => null
        };
}
