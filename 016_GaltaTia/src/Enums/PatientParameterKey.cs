/*
 * Names the patient fields used in searches, and the extension class maps each one to its FHIR
 * search parameter name, such as SURNAME to family.
 */
#pragma warning disable CA1707 // Remove underscores from enuum names

using System;

namespace GaltaTia.Enums
{
    public enum PatientParameterKey
    {
        ID,
        NAME,
        SURNAME,
        DATE_OF_BIRTH = 21
    }

    internal static class PatientParameterKeyExtensions
    {
        internal static string ToFhirString(this PatientParameterKey key)
        {
            // Any value outside the four declared keys, such as an integer cast to the enum,
            // throws ArgumentException, so a new key needs an arm here.
            return key switch
            {
                PatientParameterKey.ID => "id",
                PatientParameterKey.NAME => "given",
                PatientParameterKey.SURNAME => "family",
                PatientParameterKey.DATE_OF_BIRTH => "birthdate",
                _ => throw new ArgumentException(),
            };
        }
    }
}
#pragma warning restore CA1707
