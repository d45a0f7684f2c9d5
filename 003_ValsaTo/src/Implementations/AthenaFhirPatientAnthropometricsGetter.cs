/*
 * Adapts the shared FHIR anthropometrics getter to Athena's search parameter names and drops
 * observations that carry no value.
 */
using Hl7.Fhir.Model;
using Hl7.Fhir.Rest;
using ValsaTo.Models;
using BradeRio;
using ObveLio.Implementations;
using GaltaTia.Models;
using GaltaTia.Models.Coding;
using GaltaTia.Models.Parameters;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace ValsaTo.Implementations;

internal class AthenaFhirPatientAnthropometricsGetter : FhirPatientAnthropometricsGetter {
    internal AthenaFhirPatientAnthropometricsGetter(string fhirServerUrl, AthenaServerAuthentication serverAuthentication) : base(fhirServerUrl, serverAuthentication) {
    }

    protected override void AddPatientIdToSearchParams(SearchParams searchParams, string patientId) => searchParams.Add("patient", patientId);

    protected override void AddCodeToSearchParams(SearchParams searchParams, ValneviaCodeableConcept valneviaCodeableConcept) {
        // Only LOINC codings are kept, joined with commas as a FHIR OR search: codes "A" and "B"
        // give code=A,B; with no LOINC coding the code parameter is empty.
        var codeElements = valneviaCodeableConcept.ValneviaCodingList.Where(c => c.System == "http://loinc.org").Select(c => c.Code);
        searchParams.Add("code", string.Join(",", codeElements));
    }

    protected override IEnumerable<InteroperabilityResult<AnthropometricParameter>> GetParametersFromBundle(Bundle bundle, ParameterCode parameterCode, HttpStatusCode status) {
        // Observations with a null value are removed before the base parsing runs, so they yield
        // no parameter.
        bundle.Entry.RemoveAll(e => e.Resource is Observation observation && observation.Value is null);
        return base.GetParametersFromBundle(bundle, parameterCode, status);
    }
}
