/*
 * Maps the spiro version enum to short codes, Gold to "gold" and Platinum to "plat"; any other
 * value throws NotImplementedException.
 */
using System;
using DrataRa.Enums;

namespace DrataRa.Extensions
{
    internal static class ValneviaVersionTypeExtensions
    {
        internal static string ToCustomString(this ValneviaSpiroVersionType spiroVersionType) => spiroVersionType switch
        {
            ValneviaSpiroVersionType.Gold => "gold",
            ValneviaSpiroVersionType.Platinum => "plat",
            _ => throw new NotImplementedException("VALNEVIA Spiro spiroVersion type doesn't implemented"),
        };
    }
}
