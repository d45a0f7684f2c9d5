/*
 * Reads best and predicted spirometry values from a session's details and converts them to the
 * unit the caller asks for. Each lookup returns 0 when no parameter has the requested code.
 */
using BradeRio;

namespace VeldaTia.Spirometry.Extensions
{
    public static class BestAndPredictedValuesExtension
    {             
        public static double GetBestPostSessionParameter(this SessionSpiro session, ParameterCode ParamCode, MeasureUnitCode MeasureUnit)
        {
            // Reads BestPostValues, using the first entry Find returns for the code. Conversion
            // runs only when the stored unit differs from the requested one.
            ParameterSpiro post = session.SpirometryDetails.BestPostValues.Find(p => p.Code == ParamCode);
            if (post is null) return 0;
            double result = post.MeasuredValue;
            MeasureUnitCode unit = post.MeasureUnit;
            if (unit != MeasureUnit) result = MeasureUnitConverter.ConvertMeasureUnit(unit, result, MeasureUnit);
            return result;
        }

        public static double GetBestSessionParameter(this SessionSpiro session, ParameterCode ParamCode, MeasureUnitCode MeasureUnit)
        {
            ParameterSpiro best = session.SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParamCode);
            if (best is null) return 0;
            double result = best.MeasuredValue;
            MeasureUnitCode unit = best.MeasureUnit;
            if (unit != MeasureUnit) result = MeasureUnitConverter.ConvertMeasureUnit(unit, result, MeasureUnit);
            return result;
        }

        public static double GetPredictedParameter(this SessionSpiro session, ParameterCode ParamCode, MeasureUnitCode MeasureUnit)
        {
            // Shares the BestAndPredictedValues list with GetBestSessionParameter and differs only
            // in reading PredictedValue instead of MeasuredValue. Both convert from the
            // parameter's own MeasureUnit.
            ParameterSpiro predicted = session.SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParamCode);
            if (predicted is null) return 0;
            double result = predicted.PredictedValue;
            MeasureUnitCode unit = predicted.MeasureUnit;
            if (unit != MeasureUnit) result = MeasureUnitConverter.ConvertMeasureUnit(unit, result, MeasureUnit);
            return result;
        }
    }
}
