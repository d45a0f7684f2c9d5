/*
 * Loads the patient from an HL7 web API and, when the application closes, sends the current
 * session's HL7 results with a merged PDF to the same endpoint. An authentication token is
 * requested before each of these calls only when both username and password are non-empty. The
 * import path splits the returned HL7 text into segments for the parser, and the mapping override
 * copies Ethnicity on top of the base mapping. The closing task reads the base class's Patient and
 * Session as they are at shutdown.
 */
using SyviVia;
using SyviVia.Enums;
using SyviVia.Interfaces.Repositories;
using BradeRio;
using ZalvaZa.Models;
using ZalvaZa.Services;
using MileLix;
using IxvaNia.Models.V3;
using ValneviaUtilities;
using System.Data;
using System.IO;
using DrataRa.Exceptions;
using DrataRa.Helper.Utilities;
using DrataRa.Helpers.Services;
using DrataRa.Properties;

#nullable enable

namespace DrataRa.Services.UnitsOfWork
{
    /// <summary>
    /// Concrete implementation of <see cref="IUnitOfWork"/> for the HL7 Web Service interoperability scenario.
    /// This class depends on the implementations of <see cref="IHL7PatientParser"/> and <see cref="IHL7WebApiService"/>.
    /// </summary>
    public class ValneviaHL7WebServicePatientUnitOfWork : SinglePatientUnitOfWork
    {
        #region Fields

        private readonly IHL7WebApiService _webApiService;
        private readonly IHL7PatientParser _hl7PatientParser;
        private readonly string _endpointUrl;
        private readonly string _endpointUsername;
        /// <summary>
        /// An empty username or password turns authentication off in GetAccessTokenIfRequired.
        /// </summary>
        private readonly string _endpointPassword;

        #endregion

        #region Constructors

        public ValneviaHL7WebServicePatientUnitOfWork(string endpointUrl, IHL7WebApiService webApiService, IHL7PatientParser hL7PatientParser,
            ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository, string username, string password) : base(dbContext, logEntryRepository)
        {
            _endpointUrl = endpointUrl;
            _endpointUsername = username;
            _endpointPassword = password;

            _webApiService = webApiService;
            _hl7PatientParser = hL7PatientParser;

            // Each instance registers its own closing task.
            SubscribeToApplicationClosingAsyncEvent();
        }

        #endregion

        #region Overriden methods

        /// <summary>
        /// Gets the initial <see cref="Patient"/> from HL7 Web API.
        /// </summary>
        protected override async Task<(Patient, ImportProcedureNotes)> GetInitialPatientFromSource()
        {
            //Get Token
            await GetAccessTokenIfRequired();

            //Get Patient
            HL7PatientResponseV3 getPatientResponse = await _webApiService.GetHL7Patient(_endpointUrl);
            // Any non-null error message aborts the import. Splitting on both CR and LF with empty
            // entries removed gives one element per segment whether lines end in CRLF, LF or CR.
            if (getPatientResponse.ErrorMessage != null) throw new PatientNotFoundException(getPatientResponse.ErrorMessage);
            string[] hl7Array = getPatientResponse.Patient!.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            try
            {
                return (_hl7PatientParser.ParsePatientFromHl7String(hl7Array), new ImportProcedureNotes());
            }
            catch (Exception ex)
            {
                // The message is built from a resource string with only the exception type filled
                // in.
                throw new PatientNotFoundException(string.Format(AppResources2.HL7PatientParsingError, ex.GetType()));
            }
        }

        protected override void MapPatientFromExternalSourceToPatientFromDatabase(Patient patientFromExternalSource, Patient patientFromDatabase, ImportProcedureNotes importProcedureNotes)
        {
            base.MapPatientFromExternalSourceToPatientFromDatabase(patientFromExternalSource, patientFromDatabase, importProcedureNotes);
            // Applied after the base mapping, so Ethnicity from the external source overwrites the
            // stored value.
            patientFromDatabase.Ethnicity = patientFromExternalSource.Ethnicity;
        }

        #endregion

        #region Private methods

        private async Task GetAccessTokenIfRequired()
        {
            if (string.IsNullOrEmpty(_endpointUsername) || string.IsNullOrEmpty(_endpointPassword)) return;

            // The response is only checked for an error message; a blank or whitespace message
            // counts as success.
            HL7AuthenticationResponseV3 getAuthenticationTokenResponse = await _webApiService.GetHL7AuthenticationToken(_endpointUrl, _endpointUsername, _endpointPassword);
            if (!string.IsNullOrWhiteSpace(getAuthenticationTokenResponse.ErrorMessage))
            {
                throw new HttpErrorException(getAuthenticationTokenResponse.ErrorMessage);
            }
        }

        /// <summary>
        /// Subscribe to the application closing through <see cref="ApplicationNotificationCenter.AddOnApplicationClosingAsyncTask"/>.
        /// </summary>
        private void SubscribeToApplicationClosingAsyncEvent()
        {
            ApplicationNotificationCenter.AddOnApplicationClosingAsyncTask(async () =>
            {
                // Without both a loaded patient and a session nothing is exported or sent.
                if (Patient is null) return;
                if (Session is null) return;

                using var scopedDbContext = DrataRaDependencyInjector.Instance.Resolve<PelnoRia.DbContexts.PelnoRiaDbContext>();

                using var exporter = new ZalvaZa.Services.HL7Exporter();
                var sessionId = Session!.Id;
                var sessions = scopedDbContext.Sessions
                    .Where(s => !s.Deleted && s.PatientId == Patient.Id && s.Id == sessionId)
                    .OrderBy(s => s.DateAndTime)
                    .ToList();

                // Blank results skip PDF generation and the upload entirely.
                string hl7Results = exporter.ExportSessions(sessions);

                var pdfsMetadata = new List<Dictionary<string, string>>();

                if (!string.IsNullOrWhiteSpace(hl7Results))
                {
                    List<Stream> pdfStreams = [];

                    foreach (Session currentSession in sessions)
                    {
                        // Only spirometry sessions contribute a PDF, and each adds one metadata
                        // entry, keeping both lists aligned.
                        if (currentSession.SessionType != SessionType.Spirometry) continue;
                        pdfStreams.Add(await PrintUtility.GeneratePdfStream(currentSession));
                        pdfsMetadata.Add(Print.GetDefaultPDFMetadata(currentSession));
                    }

                    Stream mergedPDF = Print.MergeDocumentStreams(pdfStreams);
                    using Stream mergedSourcePDF = mergedPDF;
                    bool printAdvancedIndicesTable = SettingService.GetBoolean(SettingKey.ShowImportedParametersInPDFReport);
                    // When the setting is on, the metadata is written into a new stream that
                    // becomes the one uploaded; the merged stream stays under its own using.
                    if (printAdvancedIndicesTable) mergedPDF = Print.SaveMetadataToPDFStream(mergedPDF, pdfsMetadata);
                    using Stream finalPDF = mergedPDF;

                    // The token is requested again right before the upload, under the same
                    // credentials rule as at import.
                    await GetAccessTokenIfRequired();

                    HL7ResultsRequestV3        postHl7ResultsRequest  = new()
                    {
                        results = new HL7ResultsObjectV3
                        {
                            hl7 = hl7Results,
                            pdf = PrintUtility.ConvertPDFStreamToBase64(mergedPDF),
                        }
                    };
                    // The upload response is discarded, so a failed send is not reported here.
                    _ = await _webApiService.SendHL7Results(_endpointUrl, postHl7ResultsRequest);
                    foreach (Stream pdfStream in pdfStreams) pdfStream.Dispose();
                }
            });
        }

        #endregion
    }
}
