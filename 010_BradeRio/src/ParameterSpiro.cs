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

        public ParameterSpiro(ParameterCode code)
        {
            Code = code;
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
        /// z-score formula of the measured value MD (NCalc expression), when the standard gives one
        /// </summary>
        public string zScoreFormula { get; set; }

        /// <summary>
        /// measured value as percent of the predicted value (0 when there is no predicted value)
        /// </summary>
        public double MeasuredValuePercPred => PredictedValue == 0
            ? 0
            : MeasuredValue / PredictedValue * 100;

        /// <summary>
        /// position of the measured value on the report pictogram: 0 at the LLN, 1 at the ULN (null without both limits)
        /// </summary>
        public double? GetPictogramValue() => UlnValue > LlnValue ? (MeasuredValue - LlnValue) / (UlnValue - LlnValue) : null;

        /// <summary>
        /// the value of the given kind, formatted and rounded as the measured value is
        /// </summary>
        public string GetStringForPresentation(ParameterSpiroValueType valueType) => GetStringForPresentation(valueType switch
        {
            ParameterSpiroValueType.PREDICTED => PredictedValue,
            ParameterSpiroValueType.Z_SCORE => zScoreValue,
            ParameterSpiroValueType.LLN => LlnValue,
            ParameterSpiroValueType.ULN => UlnValue,
            ParameterSpiroValueType.PERCENT_PREDICTED => MeasuredValuePercPred,
            _ => MeasuredValue
        });
    }
}
