/*
 * Rounds doubles for the interpretation thresholds by first cutting one extra digit and then
 * rounding half away from zero, so TruncateAndRound(2.1259, 2) cuts to 2.125 and gives 2.13.
 */
using System;

namespace VeldaTia
{
    internal static class Utils
    {
        internal static double TruncateAndRound(double pVal, int decimals)
        {
            return Round(Truncate(pVal, decimals + 1), decimals);
        }

        private static double Round(double number, int decimals)
        {
            int pow = (int)Math.Pow(10, decimals);
            number *= pow;
            if (number > 0)
            {
                number += 0.5;
            }
            else
            {
                number -= 0.5;
            }
            number = (int)number;
            number /= pow;
            return number;
        }

        private static double Truncate(double pVal, int decimals)
        {
            // Rounding the scaled value to 9 decimals before the int cast stops a product that
            // sits just under a whole number from being cut one too low.
            return (((int)Math.Round(pVal * Math.Pow(10, decimals), 9)) / Math.Pow(10, decimals));
        }
    }
}
