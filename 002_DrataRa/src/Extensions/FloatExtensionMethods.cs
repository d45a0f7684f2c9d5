/*
 * Rounds a nullable float in place to three decimals through decimal arithmetic and leaves null
 * unchanged, so 1.23456 becomes 1.235.
 */
using System;

namespace DrataRa.Extensions
{
    public static class FloatExtensionMethods
    {
        public static void RoundAndTruncate3Digits(this ref float? value)
        {
            if (value == null)
            {
                return;
            }
            value = (float)(Math.Truncate(Math.Round((decimal)value.Value, 3) * 1000) / 1000);
        }
    }
}
