/*
 * Searches Patient resources by building the query string by hand. Each search pair is renamed
 * where needed, the bundle is converted by the base class, and a FHIR error becomes a single
 * result carrying only its status.
 */
using Hl7.Fhir.Model;
using Hl7.Fhir.Rest;
using ValsaTo.Models;
using ObveLio.Implementations;
using ValneviaFHIRShared.Extension;
using GaltaTia.Models;
using GaltaTia.Models.Patient;
using GaltaTia.Models.SearchParam;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web;

namespace ValsaTo.Implementations;

internal class AthenaFhirPatientDemographicsGetter : FhirPatientDemographicsGetter {
    internal AthenaFhirPatientDemographicsGetter(string fhirServerUrl, AthenaServerAuthentication serverAuthentication) : base(fhirServerUrl, serverAuthentication) {
    }

    public async override Task<List<InteroperabilityResult<ValneviaPatient>>> SearchPatients(List<PatientSearchParam> searchParameterList) {
        // Endpoint ends with a slash from CheckUrl, so "Patient" is appended as a path segment.
        var uriBuilder = new UriBuilder(FhirClient.Endpoint + "Patient");

        var queryString = HttpUtility.ParseQueryString(uriBuilder.Query);
        foreach (var parameter in searchParameterList) {
            var searchStringPair = parameter.GetSearchPair();
            if (searchStringPair.Key == "dateOfBirth") { // VALNEVIA -> VALNEVIA MOdel
                searchStringPair = new KeyValuePair<string, string>("birthdate", searchStringPair.Value);
            }
            // A later parameter with the same key overwrites an earlier one.
            queryString[searchStringPair.Key] = searchStringPair.Value;
        }
        uriBuilder.Query = queryString.ToString();
        var searchUrl = uriBuilder.ToString();

        try {
            Bundle resultBundle = await FhirClient.GetAsync(searchUrl) as Bundle;
            return new(GetPatientsFromBundle(resultBundle, HttpStatusCode.OK));
        }
        catch (FhirOperationException ex) {
            return new() {
                new ((ValneviaPatient)null, ex.Status)
            };
        }
    }

    protected override void ManageValneviaPatient(ValneviaPatient valneviaPatient) {
        // Keeps only the text after the last dot: "x.E-12" becomes "E-12", and an id with no dot
        // is unchanged.
        valneviaPatient.InteroperabilityId = valneviaPatient.InteroperabilityId.Split('.').Last();
    }
}
