/*
 * Wraps an ethnic code in a FHIR Extension whose URL is the CareConnect ethnic category system and
 * whose value is the code's CareConnect string.
 */
using Hl7.Fhir.Model;
using BradeRio;
using ValneviaFHIRShared.Enums;

namespace ObveLio.Extensions.Enums;

internal static class EthnicityEnumExtensions
{
    internal static Extension GetCareConnectFhirEthnicity(this EthnicCode ethnicity)
    {
        return new Extension()
        {
            Url = "https://fhir.hl7.org.uk/STU3/CodeSystem/CareConnect-EthnicCategory-1",
            Value = new global::Hl7.Fhir.Model.FhirString(ethnicity.GetCareConnectCode())
        };
    }
}
