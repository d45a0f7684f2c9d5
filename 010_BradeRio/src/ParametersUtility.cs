/*
 * Numeric helpers for parameters: a measured-value lookup with optional unit conversion through
 * MeasureUnitConverter, plus truncation, rounding and percentage arithmetic.
 */
using BradeRio.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeRio
{
    public static class ParametersUtility
    {
        /// <summary>
        /// Returns 0 when the code is absent, when it appears twice (SingleOrDefault throws and the
        /// empty catch swallows it) or when the sequence is null. A 0 result therefore cannot be
        /// told from a real zero reading.
        /// </summary>
        internal static double GetParamaterMeasuredValue(IEnumerable<Parameter> parameters, ParameterCode code, MeasureUnitCode? measureUnit = null)
        {
            Parameter parameter = null;
            try
            {
                parameter = parameters.SingleOrDefault(item => item.Code == code);
            }
            catch { }
            if (parameter == null)
                return 0;
            double value = parameter.MeasuredValue;
            if (!measureUnit.HasValue)
                return value;
            var returnMu = parameter.MeasureUnit;
            if (returnMu != measureUnit.Value)
                value = MeasureUnitConverter.ConvertMeasureUnit(returnMu, value, measureUnit.Value);
            return value;
        }
        /// <summary>
        /// Cuts to one extra decimal, then rounds. For example, 1.2367 with 2 decimals truncates to
        /// 1.236 and rounds to 1.24.
        /// </summary>
        internal static double TruncateAndRound(double pVal, int decimals)
        {
            return Round(Truncate(pVal, decimals + 1), decimals);
        }
        public static double GetPercentageOfFall(double referenceValue, double value)
        {
            // Equals (value − referenceValue) / referenceValue × 100, so a drop from 4 to 3 gives
            // −25; a zero reference yields infinity or NaN.
            return (referenceValue - value) / referenceValue * 100 * -1;
        }
        private static double Round(double number, int decimals)
        {
            // Adds or subtracts 0.5 before the int cast truncates, so halves round away from zero;
            // scaled values must fit in int.
            int n = (int)Math.Pow(10, decimals);

            number *= n;
            if (number > 0)
            {
                number += 0.5;
            }
            else
            {
                number -= 0.5;
            }
            number = (int)number;
            number /= n;

            return number;
        }
        private static double Truncate(double pVal, int decimals)
        {
            // Rounding to 9 places before the int cast keeps noise such as 1235.9999999999 from
            // being cut to 1235.
            return ((int)Math.Round(pVal * Math.Pow(10, decimals), 9) / Math.Pow(10, decimals));
        }


    }
}
