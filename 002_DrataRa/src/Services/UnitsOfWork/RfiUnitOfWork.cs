using SyviVia.AdditionalModels;
using SyviVia.Interfaces.Repositories;
using BradeRio;
using BradeRio.Models.Base;
using ZalvaZa.Enums;
using ZalvaZa.Models;
using ZalvaZa.Services;
using ValneviaUtilities;
using System.IO;
using System.Text.RegularExpressions;
using DrataRa.Exceptions;
using DrataRa.Helper.Utilities;
using DrataRa.Helpers.Services;
using Patient = BradeRio.Patient;

namespace DrataRa.Services.UnitsOfWork
{
    /// <summary>
    /// A UnitOfWork that handles the RFI scenario with support for context-scoped data persistence
    /// </summary>
    public class RfiUnitOfWork : SinglePatientUnitOfWork
    {
        /**************************************************************************/
        // Private properties
        /**************************************************************************/

        private string _patientSrvDirectory;            // The custom path to the Patient.srv file
        private string _patientSrvFile;                 // The Patient.srv file name
        private readonly XProtocolMode _mode;           // The mode of XProtocol on which the the Patient.srv file has been generated
        private readonly DateTime _limitDateTime = DateTime.Now.AddHours(-3);
        private readonly string _defaultFolder = ValneviaFilePaths.ValneviaSpiroInteroperabilityMainAppDataFolder;


        private readonly System.Text.RegularExpressions.Regex _patientSrvFilesRegex = new System.Text.RegularExpressions.Regex("^Patient_(.+)\\.srv$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);



        private const string PATIENT_SRV_FILE_NAME = "Patient.srv";
        private const string SPIRO_RESULTS_WSP_FILE_NAME = "{InteroperabilityId}.wsp";
        private const string PDF_FILE_NAME = "{InteroperabilityId}_{testType}.pdf";


        /**************************************************************************/
        // Construction
        /**************************************************************************/

        /// <summary>
        /// Initializes a new instance of the <see cref="RfiUnitOfWork" /> class.
        /// </summary>
        /// <param name="mode">The mode of XProtocol on which the the <c>Patient.srv</c> TXT file has been generated.</param>
        /// <param name="dbContext">The database context.</param>
        /// <param name="logEntryRepository">The log entry repository.</param>
        public RfiUnitOfWork(XProtocolMode mode, SyviVia.ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
        {
            _mode = mode;
            _patientSrvDirectory = UserService.Instance.GetValue(SyviVia.Enums.SettingKey.InteroperabilityRfiPatientSrvFilePath, false);
            SubscribeToApplicationClosingEvent();
        }



        /**************************************************************************/
        // Overrides
        /**************************************************************************/

        /// <inheritdoc />
        protected override async Task<(Patient, ImportProcedureNotes)> GetInitialPatientFromSource()
        {
            try
            {
                SetDefaultPath();

                await PermanentlyDeleteOldPatientsAndSessions();

                XProtocolPatient xProtocolPatient = new WxpImporter(await GetPatientText(), _mode)
                .ConvertToPatient();

                DeleteFile(_patientSrvDirectory, _patientSrvFile);

                return (xProtocolPatient.Patient, xProtocolPatient.ImportProcedureNotes);
            }
            catch (Exception e)
            {
                throw new PatientNotFoundException(string.Format(Properties.AppResources4.ErrorDuringPatientParsing, e.GetType()), e);
            }
        }

        /// <summary>
        /// Set the default path if the custom path is not found
        /// </summary>
        private void SetDefaultPath()
        {
            _patientSrvDirectory = UserService.Instance.GetValue(SyviVia.Enums.SettingKey.InteroperabilityRfiPatientSrvFilePath, false);

            if (string.IsNullOrWhiteSpace(_patientSrvDirectory))
            {
                _patientSrvDirectory = UserService.Instance.GetValue(SyviVia.Enums.SettingKey.InteroperabilityRfiPatientSrvFilePath, true);
                UserService.Instance.UpdateUserSettingAsync(SyviVia.Enums.SettingKey.InteroperabilityRfiPatientSrvFilePath, false, _patientSrvDirectory);
            }
            string resultsWspPath = UserService.Instance.GetValue(SyviVia.Enums.SettingKey.InteroperabilityRfiWspResultsFilePath, false);
            if (string.IsNullOrWhiteSpace(resultsWspPath))
            {
                resultsWspPath = UserService.Instance.GetValue(SyviVia.Enums.SettingKey.InteroperabilityRfiWspResultsFilePath, true);
                UserService.Instance.UpdateUserSettingAsync(SyviVia.Enums.SettingKey.InteroperabilityRfiWspResultsFilePath, false, resultsWspPath);
            }
            string resultsPdfPath = UserService.Instance.GetValue(SyviVia.Enums.SettingKey.InteroperabilityRfiPdfResultsFilePath, false);
            if (string.IsNullOrWhiteSpace(resultsPdfPath))
            {
                resultsPdfPath = UserService.Instance.GetValue(SyviVia.Enums.SettingKey.InteroperabilityRfiPdfResultsFilePath, true);
                UserService.Instance.UpdateUserSettingAsync(SyviVia.Enums.SettingKey.InteroperabilityRfiPdfResultsFilePath, false, resultsPdfPath);
            }
        }

        /// <inheritdoc />
        protected override void MapPatientFromExternalSourceToPatientFromDatabase(Patient patientFromExternalSource,
                                                                                  Patient patientFromDatabase, ImportProcedureNotes importProcedureNotes)
        {
            base.MapPatientFromExternalSourceToPatientFromDatabase(patientFromExternalSource,
                                                                   patientFromDatabase, importProcedureNotes);

            patientFromDatabase.Ethnicity = patientFromExternalSource.Ethnicity;
        }



        /**************************************************************************/
        // Private methods
        /**************************************************************************/

        /// <summary>
        /// Permanently deletes from the database. old patient and all their related models,
        /// so drataRa does not save RFI "patients/sessions" in its database.
        /// </summary>
        private async Task PermanentlyDeleteOldPatientsAndSessions()
        {
            // Get all entities from database (for old RFI patients and sessions) to be deleted
            List<Patient> allPatients = await GetAll<Patient>();
            List<int> patientIdsToDelete = allPatients.Where(p => p.CreationDate < _limitDateTime).Select(p => p.Id).ToList();

            List<Session> allSessions = await GetAll<Session>();
            List<int> sessionIdsToDelete = allSessions.Where(s => s.CreationDate < _limitDateTime).Select(s => s.Id).ToList();

            List<PatientDetails> allPatientDetails = await GetAll<PatientDetails>();
            List<int> patientDetailsIds = allPatientDetails.Where(pd => pd.CreationDate < _limitDateTime).Select(pd => pd.Id).ToList();

            List<SpirometryDetails> allSpirometryDetails = await GetAll<SpirometryDetails>();
            List<int> spirometryDetailsIds = allSpirometryDetails.Where(sd => (sd.SessionId != null) && sessionIdsToDelete.Contains(sd.SessionId.Value)).Select(sd => sd.Id).ToList();

            List<Trial> allTrials = await GetAll<Trial>();
            List<int> trialIdsToDelete = allTrials.Where(t => (t.SessionId != null) && sessionIdsToDelete.Contains(t.SessionId.Value)).Select(t => t.Id).ToList();

            List<OmnidocSession> allOmnidocSessions = await GetAll<OmnidocSession>();
            List<int> omnidocSessionsIds = allOmnidocSessions.Where(os => sessionIdsToDelete.Contains(os.SessionId)).Select(os => os.Id).ToList();

            List<SyviVia.AdditionalModels.SecondOpinion> allSecondOpinions = await GetAll<SyviVia.AdditionalModels.SecondOpinion>();
            List<int> secondOpinionsIds = allSecondOpinions.Where(so => sessionIdsToDelete.Contains(so.SessionId)).Select(so => so.Id).ToList();

            List<ArtiQ01Request> allArtiQ01Requests = await GetAll<ArtiQ01Request>();
            List<int> artiQ01RequestsIds = allArtiQ01Requests.Where(ar => sessionIdsToDelete.Contains(ar.SessionId)).Select(ar => ar.Id).ToList();

            //WorklistPatients and PatientGroup
            List<WorklistPatients> allWorklistPatients = await GetAll<WorklistPatients>();
            List<int> worklistPatientsIds = allWorklistPatients.Where(wp => wp.Patient != null && patientIdsToDelete.Contains(wp.Patient.Id)).Select(wp => wp.Id).ToList();

            List<PatientGroup> patientGroups = await GetAll<PatientGroup>();
            List<int> patientGroupsIds = patientGroups.Where(pg => patientIdsToDelete.Contains(pg.PatientId)).Select(wp => wp.Id).ToList();

            // Get PatientRiskFactor and PatientSymptom related to the old patients
            var allPatientRiskFactors = await GetAll<PatientRiskFactor>();
            var patientRiskFactorsIds = allPatientRiskFactors.Where(prf => patientIdsToDelete.Contains(prf.PatientId)).Select(prf => prf.Id).ToList();

            var allPatientSymptoms = await GetAll<PatientSymptom>();
            var patientSymptomsIds = allPatientSymptoms.Where(ps => patientIdsToDelete.Contains(ps.PatientId)).Select(ps => ps.Id).ToList();

            PersistentDelete<Trial>(trialIdsToDelete, false);
            PersistentDelete<SpirometryDetails>(spirometryDetailsIds, false);
            PersistentDelete<OmnidocSession>(omnidocSessionsIds, false);
            PersistentDelete<SyviVia.AdditionalModels.SecondOpinion>(secondOpinionsIds, false);
            PersistentDelete<ArtiQ01Request>(artiQ01RequestsIds, false);
            PersistentDelete<Session>(sessionIdsToDelete, false);
            PersistentDelete<WorklistPatients>(worklistPatientsIds, false);
            PersistentDelete<PatientGroup>(patientGroupsIds, false);
            PersistentDelete<PatientRiskFactor>(patientRiskFactorsIds, false);
            PersistentDelete<PatientSymptom>(patientSymptomsIds, false);
            PersistentDelete<PatientDetails>(patientDetailsIds, false);
            PersistentDelete<Patient>(patientIdsToDelete, false);
        }

        private async Task<string> GetPatientText()
        {
            try
            {
                // If the custom patient folder setting is set (and not whitespace), then that folder is used for the patient, or an error is thrown if the file is not found in it.
                // If the custom patient folder setting is empty, the file is searched in the default paths
                if (!string.IsNullOrWhiteSpace(_patientSrvDirectory))
                {
                    if (!Directory.Exists(_patientSrvDirectory))
                    {
                        throw new ApplicationException(Properties.AppResources4.CustomRfiPatientFolderNotExists);
                    }
                    return await ReadPatientSrvFile(_patientSrvDirectory) ?? throw new ApplicationException(string.Format(Properties.AppResources4.RfiPatientFileNotExistsInCustomPath, _patientSrvDirectory));
                }
                var pathsToTry = new[]
                {
                  ValneviaFilePaths.ValneviaSpiroInteroperabilityMainAppDataFolder, // Path A
                  ValneviaFilePaths.ValneviaSpiroInteroperabilityMainAppDataFolder2x  // Path B
                };
                foreach (var basePath in pathsToTry)
                {
                    string result = await ReadPatientSrvFile(basePath);
                    if (result != null)
                    {
                        return result;
                    }
                }
                throw new ApplicationException(string.Format(Properties.AppResources4.RfiPatientFileNotExistsInDefaultPath, PATIENT_SRV_FILE_NAME));
            }
            catch (Exception e)
            {
                throw new ApplicationArgsParsingException(string.Format(Properties.AppResources4.ErrorRetrievingRfiPatientFile, e.Message), e);
            }
        }
        private async Task<string> ReadPatientSrvFile(string directory)
        {
            var fullPath = Path.Combine(directory, PATIENT_SRV_FILE_NAME);
            if (File.Exists(fullPath))
            {
                _patientSrvDirectory = directory;
                _patientSrvFile = PATIENT_SRV_FILE_NAME;
                return await File.ReadAllTextAsync(fullPath);
            }

            // Iterate over all .srv files in the directory and read the patient file,
            // based on the ID number in the file name and the ID number inside the file.
            var files = Directory.GetFiles(directory, "*.srv", SearchOption.TopDirectoryOnly);
            foreach (var file in files)
            {
                var fileName = Path.GetFileName(file);
                var match = _patientSrvFilesRegex.Match(fileName);
                if (match.Success)
                {
                    fullPath = Path.Combine(directory, fileName);
                    _patientSrvDirectory = directory;
                    _patientSrvFile = fileName;
                    var fileContent = await File.ReadAllTextAsync(fullPath);

                    // Get the ID from the file name "Patient_(.+)\.srv$" -- (.+) is the ID
                    var idFromFileName = match.Groups[1].Value;

                    // Get ID number from file content from the "ID=(.+)" line inside the file
                    var idMatch = Regex.Match(fileContent, @"\bID=(.+)", RegexOptions.IgnoreCase);
                    if (idMatch.Success)
                    {
                        var idFromFile = idMatch.Groups[1].Value.Trim();
                        if (string.Equals(idFromFileName, idFromFile, StringComparison.OrdinalIgnoreCase))
                        {
                            return fileContent;
                        }
                    }
                }
            }
            return null;
        }

       
        /// <summary>
        /// Subscribes to application closing event for deleting Patient.srv
        /// or ID.wsp file, in case the application did not close properly.
        /// </summary>
        private void SubscribeToApplicationClosingEvent()
        {
            ApplicationNotificationCenter.AddOnApplicationClosingAsyncTask(async () =>
            {
                // Validate paths settings (for Patient.srv and result paths)
                _patientSrvDirectory = UserService.Instance.GetValue(SyviVia.Enums.SettingKey.InteroperabilityRfiPatientSrvFilePath, false);
                string resultsWspPath = UserService.Instance.GetValue(SyviVia.Enums.SettingKey.InteroperabilityRfiWspResultsFilePath, false);
                string spiroResultsPdfPath = UserService.Instance.GetValue(SyviVia.Enums.SettingKey.InteroperabilityRfiPdfResultsFilePath, false);
                bool areInvalidArgs = string.IsNullOrWhiteSpace(_patientSrvDirectory) || !Directory.Exists(_patientSrvDirectory) ||
                                                                   string.IsNullOrWhiteSpace(resultsWspPath) || !Directory.Exists(resultsWspPath) ||
                                                                   string.IsNullOrWhiteSpace(spiroResultsPdfPath) || !Directory.Exists(spiroResultsPdfPath);

                // Set default spiro pdfs generation path if one of paths is invalid
                if (areInvalidArgs)
                {
                    spiroResultsPdfPath = _patientSrvDirectory = resultsWspPath = _defaultFolder;
                    if (Patient != null && Session != null)
                    {
                        System.Windows.MessageBox.Show(Properties.AppResources4.ErrorDuringRfiSessionFilesSaving, Properties.AppResources4.InvalidPathsDetected, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    }
                }

                // Delete RFI xprotocol that we generate, in order to not overwrite the patient
                if (Patient != null)
                {
                    DeleteFile(resultsWspPath, SPIRO_RESULTS_WSP_FILE_NAME.Replace("{InteroperabilityId}", Patient.InteroperabilityId));
                    DeleteFile(spiroResultsPdfPath, PDF_FILE_NAME.Replace("{InteroperabilityId}", Patient.InteroperabilityId).Replace("{testType}", "FVC"));
                    DeleteFile(spiroResultsPdfPath, PDF_FILE_NAME.Replace("{InteroperabilityId}", Patient.InteroperabilityId).Replace("{testType}", "VC"));
                }

                // If we don't have the patient or session we cannot generate the results for them
                if (Patient == null || Session == null)
                {
                    return;
                }

                // Get the load session for generating the results of it
                var sessionId = Session.Id;
                var sessions = new List<Session>();
                // As UnitOfWork is generally scoping by patient and because the acquisition session is loaded after some historical one using the same UnitOfWork but different context we need to have this special case where load the acquisition session is required
                var loadedSession = Set<SessionSpiro>().Where(s => !s.Deleted && s.PatientId == Patient.Id && s.Id == sessionId)
                    .OrderBy(s => s.DateAndTime).LastOrDefault();
                if (loadedSession != null)
                {
                    sessions.Add(loadedSession);
                }

                if (!sessions.Any())
                {
                    return;
                }

                // Generate SPIRO_RESULTS_WSP_FILE_NAME file with results
                var exportedModels = new WXPExporter().ExportSessions(sessions, false);

                foreach (var exportedFile in exportedModels)
                {
                    WriteResultToFile(resultsWspPath, SPIRO_RESULTS_WSP_FILE_NAME.Replace("{InteroperabilityId}", Patient.InteroperabilityId), exportedFile.SpiroResults);
                }

                //Generate PDFs with results
                SettingService.GetBoolean(SyviVia.Enums.SettingKey.PrintSession, false);
                foreach (Session session in sessions)
                {
                    // Prepare requisite for the Print Utility -- Set patient for the Session -- 
                    session.PatientDetails = new PatientDetails(Patient);

                    //Generate the PDF report to print
                    if (session is SessionSpiro loadedSessionEntity)
                    {

                        if (loadedSessionEntity.GetEnabledAndUndeletedTrials(BradeRio.TrialTypeCode.FVC).Count > 0)
                        {
                            SettingService.UpdateSetting(SyviVia.Enums.SettingKey.Default_Spirometry_Print_Type, false, PrintType.FVC_ATS_STANDARD);
                            using Stream spiroReport = await PrintUtility.GeneratePdfStream(loadedSessionEntity);
                            WriteStreamToFile(spiroResultsPdfPath, PDF_FILE_NAME.Replace("{InteroperabilityId}", Patient.InteroperabilityId).Replace("{testType}", "FVC"), spiroReport);
                        }
                        else if (loadedSessionEntity.GetEnabledAndUndeletedTrials(BradeRio.TrialTypeCode.VC).Count > 0)
                        {
                            SettingService.UpdateSetting(SyviVia.Enums.SettingKey.Default_Spirometry_Print_Type, false, PrintType.VC_STANDARD);
                            using Stream spiroReport = await PrintUtility.GeneratePdfStream(loadedSessionEntity);
                            WriteStreamToFile(spiroResultsPdfPath, PDF_FILE_NAME.Replace("{InteroperabilityId}", Patient.InteroperabilityId).Replace("{testType}", "VC"), spiroReport);
                        }
                    }
                }
            });
        }
        /// <summary>
        /// Deletes the file at the file path
        /// </summary>
        /// <param name="folderPath">The path containing the file.</param>
        /// <param name="fileName">The name of the file.</param>
        private void DeleteFile(string folderPath, string fileName)
        {
            try
            {
                // Delete the files code
                File.Delete(Path.Combine(folderPath, fileName));
            }
            catch (Exception e)
            {
                throw new ApplicationArgsParsingException($"Error deleting the {fileName} file", e);
            }

        }
        /// <summary>
        /// Saves the contents of the file to the generic folder
        /// </summary>
        /// <param name="fileContent">The contents of the file</param>
        private void WriteResultToFile(string folderPath, string fileName, string fileContent)
        {

            if (!string.IsNullOrEmpty(fileContent))
            {

                // Write the text to the file
                File.WriteAllText(Path.Combine(folderPath, fileName), fileContent);

            }
        }

        private void WriteStreamToFile(string folderPath, string fileName, Stream stream)
        {
            using (var memoryStream = new MemoryStream())
            {
                string filePath = Path.Combine(folderPath, fileName);

                // Reset the stream position if it's not at the beginning
                stream.Position = 0;

                // Copy stream to the memory stream
                stream.CopyTo(memoryStream);

                // Write the content to the file
                File.WriteAllBytes(filePath, memoryStream.ToArray());
            }
        }
    }
}
