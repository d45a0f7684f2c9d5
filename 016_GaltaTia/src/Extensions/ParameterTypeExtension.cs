using BradeRio;
using GaltaTia.Models.Coding;
using GaltaTia.Utility.Coding;
using System;

namespace GaltaTia.Extensions
{
    public static class ParameterTypeExtension
    {
        public static ValneviaCodeableConcept GetCodeableConcept(this ParameterType parameterType)
        {
            return parameterType switch
            {
                ParameterType.PARAM_FVC => CodeableConceptDictionary.GetKey(nameof(ParameterType.PARAM_FVC).ToString().Replace("PARAM_", "TEST_TYPE_")),
                ParameterType.PARAM_SVC => CodeableConceptDictionary.GetKey("TEST_TYPE_VC"),
                ParameterType.PARAM_MVV => CodeableConceptDictionary.GetKey(nameof(ParameterType.PARAM_MVV).ToString().Replace("PARAM_", "TEST_TYPE_")),
                ParameterType.PARAM_PULSE_OXIMETRY => CodeableConceptDictionary.GetKey(nameof(ParameterType.PARAM_PULSE_OXIMETRY).ToString().Replace("PARAM_", "TEST_TYPE_")),
                ParameterType.PARAM_PATIENT_ANTHROPO_DATA => CodeableConceptDictionary.GetKey("PATIENT_MEDICAL_INFO"),
                _ => throw new Exception("Unsupported parameter type: " + parameterType.ToString()),
            };
        }
    }
}
