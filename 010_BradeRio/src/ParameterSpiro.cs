using System;

namespace BradeRio
{
    /// <summary>
    /// A spirometry parameter: the measured value with its predicted, LLN, ULN and z-score values
    /// </summary>
    [Serializable]
    public class ParameterSpiro : Parameter
    {
        public ParameterSpiro()
        {
        }

        public ParameterSpiro(ParameterCode code, double valueInStandardMeasureUnit) : base(code, valueInStandardMeasureUnit)
        {
        }

        public ParameterSpiro(ParameterCode code, int rawValue) : base(code, rawValue)
        {
        }

        public double PredictedValue { get; set; }

        public double LlnValue { get; set; }

        public double UlnValue { get; set; }

        public double zScoreValue { get; set; }

        /// <summary>
        /// measured value as percent of the predicted value
        /// </summary>
        public double MeasuredValuePercPred => PredictedValue == 0 || double.IsNaN(PredictedValue)
            ? double.NaN
            : MeasuredValue / PredictedValue * 100;
    }
}
