/*
 * Maps a ParameterType test group to its coding entry by passing a fixed key to
 * CodeableConceptDictionary.GetKey.
 */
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
            // Only the five listed types map. Any other value throws a plain Exception rather than
            // the ArgumentException used by ParameterCodeExtension, so a handler written for one
            // type of error will not catch the other.
            return parameterType switch
            {
                ParameterType.TestFvc => CodeableConceptDictionary.GetKey("TEST_TYPE_FVC"),
                ParameterType.TestVc => CodeableConceptDictionary.GetKey("TEST_TYPE_VC"),
                ParameterType.TestMvv => CodeableConceptDictionary.GetKey("TEST_TYPE_MVV"),
                ParameterType.TestOxi => CodeableConceptDictionary.GetKey("TEST_TYPE_PULSE_OXIMETRY"),
                ParameterType.Antropomethric => CodeableConceptDictionary.GetKey("PATIENT_MEDICAL_INFO"),
                _ => throw new Exception("Unsupported parameter type: " + parameterType.ToString()),
            };
        }
    }
}
