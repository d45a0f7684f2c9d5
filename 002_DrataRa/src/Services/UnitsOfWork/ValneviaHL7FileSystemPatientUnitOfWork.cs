/*
 * Imports a single patient from a fixed HL7 file in a configured folder, and when the application
 * closes it writes that patient's current session back to the same folder as HL7 and PDF files.
 * The constructor registers SaveResults as a closing task. GetInitialPatientFromSource reads and
 * parses the input file and turns any parsing failure into PatientNotFoundException. The mapping
 * override runs the base mapping and then also copies Ethnicity. SaveResults reads the Session and
 * Patient members and writes one HL7/PDF pair per session type found.
 */
using System.IO;
using SyviVia;
using SyviVia.Interfaces.Repositories;
using BradeRio;
using BradeRio.Models.Base;
using ZalvaZa.Models;
using ZalvaZa.Services;
using ValneviaUtilities;
using DrataRa.Exceptions;
using DrataRa.Helper.Utilities;
using DrataRa.Properties;

namespace DrataRa.Services.UnitsOfWork
{
    public class ValneviaHL7FileSystemPatientUnitOfWork : SinglePatientUnitOfWork
    {
        private readonly IHL7FileService _hl7FileService;
        private readonly IHL7PatientParser _hL7PatientParser;
        /// <summary>
        /// The same folder is used both for reading Patient.HL7 and for writing the export files.
        /// </summary>
        private readonly string _fileSystemPath;

        public ValneviaHL7FileSystemPatientUnitOfWork(string fileSystemPath, IHL7FileService hl7FileService, IHL7PatientParser hL7PatientParser, ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
        {
            _hl7FileService = hl7FileService;
            _hL7PatientParser = hL7PatientParser;
            _fileSystemPath = fileSystemPath;

            // The export runs when the application closes. SaveResults does all its work before
            // returning Task.CompletedTask, so the returned task is already finished.
            ApplicationNotificationCenter.AddOnApplicationClosingAsyncTask(() =>
            {
                return SaveResults();
            });
        }

        protected override async Task<(Patient, ImportProcedureNotes)> GetInitialPatientFromSource()
        {
            // The input name is fixed, so a folder of C:\in is read from C:\in\Patient.HL7.
            var inputFilePath = Path.Combine(_fileSystemPath, "Patient.HL7");

            // The read happens outside the try, so an error while reading is not turned into
            // PatientNotFoundException.
            var hl7Result = _hl7FileService.ReadHL7File(inputFilePath);

            try
            {
                return (_hL7PatientParser.ParsePatientFromHl7String(hl7Result), new ImportProcedureNotes());
            }
            catch (HL7ParsingException e)
            {
                throw new PatientNotFoundException(e.Message);
            }
            catch (Exception e)
            {
                // Apart from HL7ParsingException, which keeps its own message, any exception
                // becomes a resource message that carries only the exception's type.
                throw new PatientNotFoundException(string.Format(AppResources2.HL7PatientParsingError, e.GetType()));
            }
        }

        protected override void MapPatientFromExternalSourceToPatientFromDatabase(Patient patientFromExternalSource, Patient patientFromDatabase, ImportProcedureNotes importProcedureNotes)
        {
            base.MapPatientFromExternalSourceToPatientFromDatabase(patientFromExternalSource, patientFromDatabase, importProcedureNotes);
            patientFromDatabase.Ethnicity = patientFromExternalSource.Ethnicity;
        }

        public Task SaveResults()
        {
            // A context is resolved here instead of the one passed to the constructor.
            var localContext = DrataRaDependencyInjector.Instance.Resolve<ValneviaDbContext>();

            // With no session, the method returns before the delete step, so files from earlier
            // runs stay in place.
            if (Session is null)
                return Task.CompletedTask;

            int sessionId = Session.Id;
            // Only sessions that are not deleted, belong to the current patient and have the
            // current session's Id are kept.
            var patientSessions = (from s in localContext.Sessions
                                   where !s.Deleted && s.PatientId == Patient.Id && s.Id == sessionId // include unsaved as well
                                   orderby s.DateAndTime
                                   select s).ToList().AsEnumerable().ToList();

            // Output names are built from InteroperabilityId, so an id of 123 gives SPIRO_123.HL7,
            // SPIRO_123.PDF, OXI_123.HL7 and OXI_123.PDF.
            var fileNameSpiro = "SPIRO_" + Patient.InteroperabilityId + ".HL7";
            var pdfFileNameSpiro = "SPIRO_" + Patient.InteroperabilityId + ".PDF";
            var fileNameOxi = "OXI_" + Patient.InteroperabilityId + ".HL7";
            var pdfFileNameOxi = "OXI_" + Patient.InteroperabilityId + ".PDF";

            var outputFile1 = Path.Combine(_fileSystemPath, fileNameSpiro);
            var outputFile2 = Path.Combine(_fileSystemPath, pdfFileNameSpiro);
            var outputFile3 = Path.Combine(_fileSystemPath, fileNameOxi);
            var outputFile4 = Path.Combine(_fileSystemPath, pdfFileNameOxi);

            // All four files are deleted first, so a session type with no sessions leaves no file
            // behind from a previous run.
            _hl7FileService.DeleteFile(outputFile1);
            _hl7FileService.DeleteFile(outputFile2);
            _hl7FileService.DeleteFile(outputFile3);
            _hl7FileService.DeleteFile(outputFile4);

            // One exporter serves both session types and is disposed when the method ends.
            using var hl7Exporter = new HL7Exporter();

            var spiroSessions = patientSessions.Where(s => s.SessionType == SessionType.Spirometry).ToList();

            if (spiroSessions.Count > 0)
            {
                var hl7SpiroResult = hl7Exporter.ExportSessions(spiroSessions, false);
                _hl7FileService.SaveResultsToFileSystem(outputFile1, hl7SpiroResult);
                try
                {
                    // The PDF comes only from the first spirometry session and waits on the task
                    // through Result. Any failure while generating or saving it is caught, and the
                    // HL7 file written above stays in place.
                    var stream = PrintUtility.GeneratePdfStream((SessionSpiro)spiroSessions.First()).Result;
                    
                    _hl7FileService.SavePdfToFileSystem(outputFile2, stream);
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            // Oximetry sessions go through the same steps, writing to the OXI file pair.
            var oxiSessions = patientSessions.Where(s => s.SessionType == SessionType.Oximetry).ToList();

            if (oxiSessions.Count > 0)
            {
                var hl7OxiResult = hl7Exporter.ExportSessions(oxiSessions, false);
                _hl7FileService.SaveResultsToFileSystem(outputFile3, hl7OxiResult);
                try
                {
                    // The first oximetry session is cast to SessionOxi for the PDF, and errors are
                    // again caught without stopping the method.
                    var stream = PrintUtility.GeneratePdfStream((SessionOxi)oxiSessions.First()).Result;
                    _hl7FileService.SavePdfToFileSystem(outputFile4, stream);
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            return Task.CompletedTask;
        }

    }
}
