/*
 * Sends a session's measurements to a FHIR server as one transaction of Observations and maps the
 * response back to the session's parameters. A second overload uploads a file as a
 * DocumentReference for a patient. Observations are produced lazily from each trial's parameters
 * and consumed once when the bundle is built.
 */
using Hl7.Fhir.Model;
using Hl7.Fhir.Rest;
using ValneviaFHIRShared.Models.Clients;
using ObveLio.Extensions.ValneviaModels;
using ObveLio.Models;
using ObveLio.Utility;
using GaltaTia.Interfaces;
using GaltaTia.Models;
using GaltaTia.Models.Authentication;
using BradeRio;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;

namespace ObveLio.Implementations
{
    public class FhirTestResultSender :
        ValneviaFhirSharedClient<FhirClient>,
        ITestResultSender
    {
        public FhirTestResultSender(FhirClient fhirClient) : base(fhirClient)
        {
        }

        /// <summary>
        /// Builds an internal client with authentication and delegates to the client constructor.
        /// </summary>
        public FhirTestResultSender(string fhirServerUrl, ServerAuthentication serverAuthentication) : 
            this(new FhirInternalClient(fhirServerUrl, serverAuthentication))
        {
        }

        public virtual async Task<List<InteroperabilityResult<Parameter>>> SendSessionResults(Session session)
        {
            IEnumerable<Observation> observations = GetTrialsObservations(session);

            var bundle = BundleUtility.CreateTransactionBundle(observations);
            // A FhirOperationException from the transaction is not caught here, so it reaches the
            // caller.
            Bundle responseBundle = await FhirClient.TransactionAsync(bundle);

            return new List<InteroperabilityResult<Parameter>>(BundleUtility.GetInteroperabilityResults(responseBundle,session));


        }

        public virtual async Task<InteroperabilityResult<int>> SendSessionResults(string filePath, string patientId)
        {
            var documentReference = new DocumentReference()
            {
                Status = DocumentReferenceStatus.Current,
                Subject = new ResourceReference("Patient/" + patientId),
                Date = DateTimeOffset.Now,
                Content = new List<DocumentReference.ContentComponent>()
                {
                    new DocumentReference.ContentComponent()
                    {
                        // The whole file is read into memory before the try block, so file errors
                        // are thrown to the caller. The content type is PDF only for a .pdf
                        // extension in any letter case; every other file is sent as generic
                        // binary.
                        Attachment = new Attachment()
                        {
                            ContentType = System.IO.Path.GetExtension(filePath).ToLowerInvariant() == ".pdf" ? "application/pdf" : "application/octet-stream",
                            Title = System.IO.Path.GetFileName(filePath),
                            Data = System.IO.File.ReadAllBytes(filePath)
                        }
                    }
                }
            };

            try
            {
                var created = await FhirClient.CreateAsync(documentReference);
                // A missing or non-numeric server id leaves documentId at 0 while the status is
                // still Created; for example, id abc gives 0.
                int.TryParse(created?.Id, out int documentId);
                return new InteroperabilityResult<int>(documentId, System.Net.HttpStatusCode.Created);
            }
            catch (FhirOperationException fhirOperationException)
            {
                return new InteroperabilityResult<int>(0, fhirOperationException.Status);
            }
        }

        private IEnumerable<Observation> GetTrialsObservations(Session session)
        {
            // Trials and their parameters are walked in order, giving one Observation per
            // parameter.
            foreach (var trial in session.Trials)
            {
                foreach (var parameter in trial.Parameters)
                {
                    yield return parameter.ConvertToObservation(trial, session);
                }
            }
        }
    }
}
