/*
 * Maps EthnicCode values to one-letter CareConnect codes and back. The reverse lookup runs every
 * enum value through the forward mapping, so the two directions never need separate tables.
 */
using BradeRio;
using BradeRio.Utilities;

namespace ValneviaFHIRShared.Enums;

/// <summary>
/// EthnicCode to and from the NHS CareConnect ethnic category codes (CareConnect-EthnicCategory-1)
/// </summary>
public static class EthnicCodeCareConnectExtension
{
    private const string NotStated = "Z";

    /// <summary>
    /// Several values share one letter. For example, Indian, NorthIndian and SouthIndian all give
    /// "H". Any value not listed falls to "S".
    /// </summary>
    public static string GetCareConnectCode(this EthnicCode ethnicCode)
    {
        return ethnicCode switch
        {
            EthnicCode.Caucasian => "A",
            EthnicCode.Otherormixed => "G",
            EthnicCode.NorthIndian or EthnicCode.SouthIndian or EthnicCode.Indian => "H",
            EthnicCode.Pakistan => "J",
            EthnicCode.Bangladesh => "K",
            EthnicCode.Oriental or EthnicCode.Japanese or EthnicCode.NorthEastAsian or EthnicCode.SouthEastAsian or EthnicCode.Asian => "L",
            EthnicCode.AfricanDescent => "N",
            EthnicCode.AfricanAmerican => "P",
            EthnicCode.Chinese => "R",
            EthnicCode.NotSpecified => NotStated,
            _ => "S",
        };
    }

    public static EthnicCode FromCareConnectString(this string careConnectCode)
    {
        // Null, "Z" and letters no value produces all return NotSpecified. For a shared letter
        // such as "H", the first matching value the enumeration yields wins.
        if (careConnectCode != null && careConnectCode != NotStated)
        {
            foreach (EthnicCode ethnicCode in EnumUtility<EthnicCode>.GetEnumerable())
            {
                if (ethnicCode.GetCareConnectCode() == careConnectCode)
                {
                    return ethnicCode;
                }
            }
        }

        return EthnicCode.NotSpecified;
    }
}
