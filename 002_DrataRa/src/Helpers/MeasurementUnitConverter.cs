using System;
using System.Globalization;
using BradeRio;

namespace DrataRa.Helpers
{
    public static class MeasurementUnitConverter
    {
        private const double _inchFeetConversionRate = 12.0;

        public static double KgtoPound(double pKg)
        {
            return Math.Round(MeasureUnitConverter.ConvertMeasureUnit(MeasureUnitCode.Kg, pKg, MeasureUnitCode.Pound), 1);
        }

        public static double PoundtoKg(double pPound)
        {
            return MeasureUnitConverter.ConvertMeasureUnit(MeasureUnitCode.Pound, pPound, MeasureUnitCode.Kg);
        }

        //Length
        public static double ImperialToMetric_Length(int feet, int inches)
        {
            double valueFeet = MeasureUnitConverter.ConvertMeasureUnit(MeasureUnitCode.Feet, feet, MeasureUnitCode.Centimeters);
            double valueInch = MeasureUnitConverter.ConvertMeasureUnit(MeasureUnitCode.Inches, inches, MeasureUnitCode.Centimeters);

            return valueFeet + valueInch;
        }

        public static int[] MetricToImperial_Length(double centimeters)
        {
            double totalInch = Math.Round(MeasureUnitConverter.ConvertMeasureUnit(MeasureUnitCode.Centimeters, centimeters, MeasureUnitCode.Inches), 0);
            int feet = (int)(totalInch / _inchFeetConversionRate);
            int inch = (int)(totalInch - (feet * _inchFeetConversionRate));

            return new int[2] { feet, inch };
        }

        public static long DateTimeToCarbonTimeStamp(DateTime dateToCovert)
        {
            return (long)(dateToCovert.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        private static DateTime CarbonTimeStampToDateTime(long value)
        {
            return new DateTime(1970, 1, 1).AddTicks(value * 10000000);
        }

        public static double GetStringToDouble(string value, double defaultValue)
        {
            double result;
            if (!double.TryParse(value, NumberStyles.Any, NumberFormatInfo.CurrentInfo, out result))
                if (!double.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out result))
                    if (!double.TryParse(value, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out result))
                        result = defaultValue;

            return result;
        }
    }
}
