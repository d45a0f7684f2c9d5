/*
 * Converts weight and height between metric and imperial units, converts between DateTime and
 * millisecond Unix-epoch timestamps, and parses doubles across several number formats. Weight goes
 * through the external MeasureUnitConverter, while length uses the local constants.
 */
using System;
using System.Globalization;
using BradeRio;

namespace DrataRa.Helpers
{
    public static class MeasurementUnitConverter
    {
        private const double _inchFeetConversionRate = 12.0;
        // MeasureUnitConverter converts volumes, flows and weights only
        private const double _centimetersPerInch = 2.54;

        public static double KgtoPound(double pKg)
        {
            // Pounds are rounded to one decimal place; the reverse conversion is not rounded.
            return Math.Round(MeasureUnitConverter.ConvertMeasureUnit(MeasureUnitCode.kg, pKg, MeasureUnitCode.lb), 1);
        }

        public static double PoundtoKg(double pPound)
        {
            return MeasureUnitConverter.ConvertMeasureUnit(MeasureUnitCode.lb, pPound, MeasureUnitCode.kg);
        }

        //Length
        public static double ImperialToMetric_Length(int feet, int inches)
        {
            // For example, 5 ft 10 in = 5*12*2.54 + 10*2.54 = 152.4 + 25.4 = 177.8 cm.
            double valueFeet = feet * _inchFeetConversionRate * _centimetersPerInch;
            double valueInch = inches * _centimetersPerInch;

            return valueFeet + valueInch;
        }

        public static int[] MetricToImperial_Length(double centimeters)
        {
            // Rounds to whole inches first, then splits into { feet, inches }: 177.8 cm gives 70
            // in, which gives 5 ft 10 in.
            double totalInch = Math.Round(centimeters / _centimetersPerInch, 0);
            int feet = (int)(totalInch / _inchFeetConversionRate);
            int inch = (int)(totalInch - (feet * _inchFeetConversionRate));

            return new int[2] { feet, inch };
        }

        public static long DateTimeToCarbonTimeStamp(DateTime dateToConvert)
        {
            // Milliseconds since the Unix epoch; local times are converted to UTC first, and the
            // cast drops fractional milliseconds.
            return (long)(dateToConvert.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        private static DateTime CarbonTimeStampToDateTime(long value)
        {
            // The result has Unspecified kind and reads as UTC wall time.
            return new DateTime(1970, 1, 1).AddTicks(value * TimeSpan.TicksPerMillisecond);
        }

        public static double GetStringToDouble(string value, double defaultValue)
        {
            double result;
            // Tries the current culture, then en-US, then invariant; the next format is tried only
            // when a parse fails outright, so a string valid in the current culture keeps that
            // reading. If all three fail, defaultValue is returned.
            if (!double.TryParse(value, NumberStyles.Any, NumberFormatInfo.CurrentInfo, out result))
                if (!double.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out result))
                    if (!double.TryParse(value, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out result))
                        result = defaultValue;

            return result;
        }
    }
}
