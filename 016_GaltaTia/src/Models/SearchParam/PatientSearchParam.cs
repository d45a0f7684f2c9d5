/*
 * Search key for patient queries; the PatientParameterKey value, cast to int, is the key that
 * SearchParam checks.
 */
using GaltaTia.Enums;
using System;

namespace GaltaTia.Models.SearchParam
{
    public class PatientSearchParam : SearchParam
    {
        public PatientParameterKey PatientParameterKey { get; private set; }

        /// <summary>
        /// Whether a key needs a string or a DateTime depends on its number compared with
        /// MaxStringEnumValue; the wrong constructor throws FormatException.
        /// </summary>
        public PatientSearchParam(PatientParameterKey parameterKey, string parameterValue) : base((int)parameterKey, parameterValue)
        {
            PatientParameterKey = parameterKey;
        }
        public PatientSearchParam(PatientParameterKey parameterKey, DateTime parameterValue) : base((int)parameterKey, parameterValue)
        {
            PatientParameterKey = parameterKey;
        }
    }
}
