/*
 * Reads a patient's height or weight history from a FHIR server as Observations and converts each
 * to an AnthropometricParameter. Both public getters funnel into GetParameters, which builds a
 * search on subject, a date window and the parameter's code. It then follows the bundle's paging
 * links until none remain. The protected virtual hooks let a subclass change how the patient and
 * code search parameters are written, or how bundle entries are converted.
 */
using Hl7.Fhir.Model;
using Hl7.Fhir.Rest;
using BradeRio;
using ValneviaFHIRShared.Extension;
using ValneviaFHIRShared.Models.Clients;
using ObveLio.Extensions.FhirModels;
using ObveLio.Models;
using GaltaTia.Extensions;
using GaltaTia.Interfaces;
using GaltaTia.Models;
using GaltaTia.Models.Authentication;
using GaltaTia.Models.Coding;
using GaltaTia.Models.Parameters;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace ObveLio.Implementations
{
    public class FhirPatientAnthropometricsGetter :
        ValneviaFhirSharedClient<FhirClient>,
        IPatientAnthropometricsGetter
    {
        /// <summary>
        /// Creates its own FhirInternalClient, so authentication headers are added to every
        /// request.
        /// </summary>
        public FhirPatientAnthropometricsGetter(string fhirServerUrl, ServerAuthentication serverAuthentication) :
            base(new FhirInternalClient(fhirServerUrl, serverAuthentication))
        {
        }

        public async Task<List<InteroperabilityResult<AnthropometricParameter>>> GetPatientMeasuredHeight(
            string patientId,
            DateTimeOffset? startingDate)
        {
            return await GetParameters(patientId, startingDate, ParameterCode.PATIENT_HEIGHT);
        }

        public async Task<List<InteroperabilityResult<AnthropometricParameter>>> GetPatientMeasuredWeight(
            string patientId,
            DateTimeOffset? startingDate)
        {
            return await GetParameters(patientId, startingDate, ParameterCode.PATIENT_WEIGHT);
        }

        private async Task<List<InteroperabilityResult<AnthropometricParameter>>> GetParameters(
            string patientId,
            DateTimeOffset? startingDate,
            ParameterCode parameterCode)
        {
            SearchParams searchParams = new SearchParams();

            AddPatientIdToSearchParams(searchParams, patientId);

            if (startingDate.HasValue)
            {
                // The two date entries act together as a range: observations after startingDate,
                // when given, and before the moment of the call. Without startingDate only the
                // upper bound applies.
                searchParams.Add("date", "gt" + new FhirDateTime(startingDate.Value).ToString());
            }

            searchParams.Add("date", "lt" + new FhirDateTime(DateTimeOffset.Now).ToString());

            var valneviaCodeableConcept = parameterCode.GetCodeableConcept();

            AddCodeToSearchParams(searchParams, valneviaCodeableConcept);

            try
            {
                Bundle responseBundle = await FhirClient.SearchAsync<Observation>(searchParams);
                var results = new List<InteroperabilityResult<AnthropometricParameter>>();
                // ContinueAsync returns null once there is no next page, which ends the loop.
                // Every page reports status OK.
                while (responseBundle != null)
                {
                    results.AddRange(GetParametersFromBundle(responseBundle, parameterCode, HttpStatusCode.OK));
                    responseBundle = await FhirClient.ContinueAsync(responseBundle);
                }
                return results;
            }
            catch (FhirOperationException fhirOperationException)
            {
                // A failure on any page returns a single result carrying only the server status,
                // and results gathered from earlier pages are dropped.
                return new List<InteroperabilityResult<AnthropometricParameter>>
                {
                    new InteroperabilityResult<AnthropometricParameter>(fhirOperationException.Status)
                };
            }
        }

        /// <summary>
        /// The default search puts the id under the subject parameter exactly as passed.
        /// </summary>
        protected virtual void AddPatientIdToSearchParams(SearchParams searchParams, string patientId)
        {
            searchParams.Add("subject", patientId);
        }

        protected virtual void AddCodeToSearchParams(SearchParams searchParams, ValneviaCodeableConcept valneviaCodeableConcept)
        {
            string codeSearchString = valneviaCodeableConcept.GetUrlSearchString();
            searchParams.Add("code", codeSearchString);
        }

        protected virtual IEnumerable<InteroperabilityResult<AnthropometricParameter>>
            GetParametersFromBundle(Bundle bundle,
            ParameterCode parameterCode,
            HttpStatusCode status)
        {
            // Entries whose resource is not an Observation are skipped. Results are yielded lazily
            // and collected by the caller's AddRange.
            foreach (var entry in bundle.Entry)
            {
                if (entry.Resource is Observation observation)
                {
                    var anthropometricParameter = observation.GetAnthropometricParameter(parameterCode);

                    yield return new InteroperabilityResult<AnthropometricParameter>(anthropometricParameter, status);
                }
            }
        }
    }
}
