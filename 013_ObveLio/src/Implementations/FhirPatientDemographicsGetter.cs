/*
 * Looks up patients on a FHIR server and converts them to ValneviaPatient results, either by
 * search parameters, by id, or through the appointments on a given day. Every path catches
 * FhirOperationException and, instead of throwing, returns a single result with a null patient and
 * the server status. Each converted patient passes through ManageValneviaPatient, an empty virtual
 * hook that a subclass can override to adjust it. The work list path first searches Appointments
 * and then reads each referenced patient with GetPatient.
 */
using Hl7.Fhir.Model;
using Hl7.Fhir.Rest;
using ValneviaFHIRShared.Models.Clients;
using ObveLio.Extensions.FhirModels;
using ObveLio.Models;
using ValneviaFHIRShared.Extension;
using GaltaTia.Interfaces;
using GaltaTia.Models;
using GaltaTia.Models.Authentication;
using GaltaTia.Models.Patient;
using GaltaTia.Models.SearchParam;
using System.Collections.Generic;
using System;
using System.Net;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace ObveLio.Implementations
{
    public class FhirPatientDemographicsGetter :
        ValneviaFhirSharedClient<FhirClient>,
        IPatientDemographicsGetter
    {
        /// <summary>
        /// Lets a caller inject an already built client.
        /// </summary>
        internal FhirPatientDemographicsGetter(FhirInternalClient fhirClient) :
            base(fhirClient)
        {
        }

        public FhirPatientDemographicsGetter(string fhirServerUrl, ServerAuthentication serverAuthentication) :
            base(new FhirInternalClient(fhirServerUrl, serverAuthentication))
        {
        }

        public virtual async Task<List<InteroperabilityResult<ValneviaPatient>>> SearchPatients(
            List<PatientSearchParam> searchParameterList)
        {
            var searchParameters = GetSearchParams(searchParameterList);
            Bundle responseBundle;
            HttpStatusCode responseStatusCode;
            try
            {
                // Only the bundle of the first search request is converted; no further pages are
                // requested.
                responseBundle = await FhirClient.SearchAsync<Patient>(searchParameters);
                responseStatusCode = HttpStatusCode.OK;
            }
            catch (FhirOperationException fhirOperationException)
            {
                return new List<InteroperabilityResult<ValneviaPatient>>()
                {
                    new InteroperabilityResult<ValneviaPatient>(null, fhirOperationException.Status)
                };
            }
            // The list constructor enumerates the lazy iterator, so conversion and the hook run
            // here.
            return new List<InteroperabilityResult<ValneviaPatient>>(GetPatientsFromBundle(responseBundle, responseStatusCode));
        }

        public virtual async Task<List<InteroperabilityResult<ValneviaPatient>>> GetPatientsWorkList(DateTime appointmentDate)
        {
            SearchParams searchParams = new SearchParams();
            // Only the day part of appointmentDate is sent; its time of day is ignored.
            searchParams.Add("date", appointmentDate.ToString("yyyy-MM-dd"));
            Bundle responseBundle;
            HttpStatusCode responseStatusCode;
            try
            {
                responseBundle = await FhirClient.SearchAsync<Appointment>(searchParams);
                responseStatusCode = HttpStatusCode.OK;
            }
            catch (FhirOperationException fhirOperationException)
            {
                return new List<InteroperabilityResult<ValneviaPatient>>()
                {
                    new InteroperabilityResult<ValneviaPatient>(null, fhirOperationException.Status)
                };
            }
            return await GetPatientsFromAppointments(responseBundle, responseStatusCode);
        }

        public virtual async Task<InteroperabilityResult<ValneviaPatient>> GetPatient(string id)
        {
            try
            {
                // The id is appended to the Patient path as given. The hook is applied before the
                // result is wrapped with status OK.
                ValneviaPatient valneviaPatient = (await FhirClient.ReadAsync<Patient>("Patient/" + id)).GetValneviaPatient();
                ManageValneviaPatient(valneviaPatient);
                return new InteroperabilityResult<ValneviaPatient>(valneviaPatient, HttpStatusCode.OK);
            }
            catch (FhirOperationException fhirOperationException)
            {
                return new InteroperabilityResult<ValneviaPatient>(null, fhirOperationException.Status);
            }
        }

        protected SearchParams GetSearchParams(List<PatientSearchParam> patientSearchParams)
        {
            SearchParams searchParams = new SearchParams();
            foreach (var patientSearchParam in patientSearchParams)
            {
                var keyValuePair = patientSearchParam.GetSearchPair();
                searchParams.Add(keyValuePair.Key, keyValuePair.Value);
            }
            return searchParams;
        }

        protected IEnumerable<InteroperabilityResult<ValneviaPatient>> GetPatientsFromBundle(Bundle bundle, HttpStatusCode status)
        {
            foreach (var entry in bundle.Entry)
            {
                if (entry.Resource is Patient fhirPatient)
                {
                    var valneviaPatient = fhirPatient.GetValneviaPatient();
                    // A patient that fails to convert is still yielded with a null value and the
                    // bundle's status, but it skips the hook.
                    if (valneviaPatient != null)
                        ManageValneviaPatient(valneviaPatient);
                    yield return new InteroperabilityResult<ValneviaPatient>(valneviaPatient, status);
                }
            }
        }

        protected async Task<List<InteroperabilityResult<ValneviaPatient>>> GetPatientsFromAppointments(Bundle bundle, HttpStatusCode status)
        {
            var patientIdList = new List<Task<InteroperabilityResult<ValneviaPatient>>>();
            foreach( var entry in bundle.Entry) 
            {
                if(entry.Resource is Appointment fhirAppointment)
                {
                    foreach(var participant in fhirAppointment.Participant)
                    {
                        var actor = participant.Actor;
                        // Only actors whose reference starts with Patient count. The id is the
                        // segment after the first slash, so Patient/123 yields 123.
                        if(actor?.Reference != null && actor.Reference.StartsWith("Patient"))
                        {
                            string id = actor.Reference.Split('/')[1];
                            // Reads are started without being awaited here, so they run
                            // concurrently. A patient listed in two appointments is read twice and
                            // appears twice.
                            var task = GetPatient(id);
                            patientIdList.Add(task);
                        }
                    }
                }
            }
           // WhenAll keeps the order in which the reads were started. Each failed read already
           // holds its own error result, so one failure does not drop the others.
           return [.. await Task.WhenAll(patientIdList)];
        }
        /// <summary>
        /// Called once per converted patient; the base implementation does nothing.
        /// </summary>
        protected virtual void ManageValneviaPatient(ValneviaPatient valneviaPatient)
        {
        }
    }
}
