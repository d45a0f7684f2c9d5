namespace AlvaRo;
using BradeRio;
using System;

public static class RfidTurbineInfoExtensions
{
    /// <summary>
    /// Gets the production lot from the serial number, which is the part before the "-" in the serial number
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    public static string? GetProductionLot(this RfidTurbineInfo info)
    {
        return info.SerialNumber?.Split("-")[0];
    }

    /// <summary>
    /// Gets the serial number without the production lot, which is the part after the "-" in the serial number
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    public static string? GetSerialNumberWithoutLot(this RfidTurbineInfo info)
    {
        var parts = info.SerialNumber?.Split("-");
        if (parts == null || parts.Length != 2)
            return null;
        return parts[1];
    }

    public static short? GetProductionYear(this RfidTurbineInfo info)
    {
        try
        {
            if (short.TryParse(info.SerialNumber?.Split("-")[0].Substring(3, 2), out var year))
            {
                return year;
            }
        }
        catch
        {
        }
        return null;
    }

    public static short? GetProductionMonth(this RfidTurbineInfo info)
    {
        try
        {
            if (short.TryParse(info.SerialNumber?.Split("-")[0].Substring(5, 2), out var month))
            {
                return month;
            }
        }
        catch
        {
        }
        return null;
    }
}
