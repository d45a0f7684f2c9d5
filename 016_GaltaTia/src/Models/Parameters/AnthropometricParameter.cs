/*
 * A measurement that adds a timestamp to the BradeRio Parameter and exposes it through
 * IValneviaInteroperabilityParameter.
 */
using BradeRio;
using GaltaTia.Interfaces;

namespace GaltaTia.Models.Parameters
{
    public class AnthropometricParameter : Parameter, IValneviaInteroperabilityParameter
    {
        public DateTime DateAndTime { get; set; }

        /// <summary>
        /// The explicit interface members forward to the inherited ones, so both views read and
        /// write the same value.
        /// </summary>
        double IValneviaInteroperabilityParameter.MeasuredValue
        {
            get => MeasuredValue;
            set => MeasuredValue = value;
        }
        
        ParameterCode IValneviaInteroperabilityParameter.Code
        {
            get => Code;
            set => Code = value;
        }

        MeasureUnitCode IValneviaInteroperabilityParameter.MeasureUnit => MeasureUnit;
        ParameterType IValneviaInteroperabilityParameter.ParameterType => ParameterType;

        /// <summary>
        /// Takes a value already in the standard unit and hands it straight to the base
        /// constructor.
        /// </summary>
        public AnthropometricParameter(ParameterCode code, double valueInStandardMeasureUnit, DateTime dateTime) : base(code, valueInStandardMeasureUnit)
        {
            DateAndTime = dateTime;
        }

        /// <summary>
        /// Stores the value in this parameter's own MeasureUnit. When the given unit differs,
        /// MeasureUnitConverter converts the value first; when the units match, the value is kept
        /// as is.
        /// </summary>
        public AnthropometricParameter(ParameterCode code, double value, MeasureUnitCode measureUnit, DateTime dateTime)
        {
            Code = code;
            if (measureUnit != MeasureUnit)
            {
                value = MeasureUnitConverter.ConvertMeasureUnit(measureUnit, value, MeasureUnit);
            }

            MeasuredValue = value;
            DateAndTime = dateTime;
        }

        /// <summary>
        /// True only when ParameterEnumExtension gives the anthropometric type for Code; neither
        /// constructor runs this check.
        /// </summary>
        public bool IsParameterTypeCorrect()
        {
            return ParameterEnumExtension.GetParameterType(Code) == ParameterType.Antropomethric;
        }
    }
}
