/*
 * Imports a patient from a GDT exchange file and, when the application closes, writes the current
 * session's GDT results, PDF report and chart images back to exchange folders. The constructor
 * points all four folder fields at one path and registers the closing handler.
 * GetInitialPatientFromSource then may move the output, PDF and image folders to
 * registry-configured directories, finds the input file from the registry or from a fixed list of
 * candidates, and parses it. The closing handler reads those folder fields and the base class's
 * Patient and Session as they stand at shutdown, so the import must run first for any configured
 * folder to take effect.
 */
using SyviVia;
using SyviVia.Interfaces.Repositories;
using BradeRio;
using SyviVia.Enums;
using ZalvaZa.Models;
using ZalvaZa.Services;
using ZalvaZa.Services.GDT;
using System.IO;
using DrataRa.Exceptions;
using DrataRa.Helper.Utilities;
using DrataRa.Helper.Services;
using DrataRa.Helpers;
using DrataRa.Helpers.Services;
using DrataRa.Properties;
using DrataRa.Views;
using Microsoft.Win32;
using RenraLio.Models;
using RenraLio;
using JalbeRo.Enums;
using ValneviaUtilities;
using Microsoft.EntityFrameworkCore;
using DrataRa.Models;

#nullable enable

namespace DrataRa.Services.UnitsOfWork
{
    /// <summary>
    /// Concrete implementation of <see cref="IUnitOfWork"/> for the
    /// GDT exchange file interoperability scenario. 
    /// </summary>
    public class GDTUnitOfWork : SinglePatientUnitOfWork
    {
        #region Fields

        /// <summary>
        /// Starts as the constructor folder and is switched to the shared app data folder when the
        /// fallback search finds the input file there.
        /// </summary>
        private string _exchangeFolderFilesIn;
        /// <summary>
        /// This field and the next two start as the constructor folder and are replaced only by a
        /// registry value that names an existing directory.
        /// </summary>
        private string _exchangeFolderFilesOut;
        private string _exchangeFolderPdfOut;
        private string _exchangeFolderImagesOut;

        /// <summary>
        /// Fixed output names. The closing handler deletes all of them before writing, so a file
        /// not regenerated this run (for example a POST image when there are no post trials) does
        /// not remain from an earlier run.
        /// </summary>
        private const string GdtPreFileName = "XXXXWPRO.GDT";
        private const string GdtPostFileName = "XXXXWPRO_POST.GDT";
        private const string PdfFileName = "SpiroResults.pdf";
        private const string FvcImageFileName = "FVC.jpg";
        private const string FvcPostImageFileName = "FVC_POST.jpg";
        private const string FvcVtImageFileName = "FVC_VT.jpg";
        private const string FvcVtPostImageFileName = "FVC_VT_POST.jpg";
        private const string VcImageFileName = "VC.jpg";
        private const string VcPostImageFileName = "VC_POST.jpg";
        private const string QuadrantMatrixImageFileName = "QUADRANT_MATRIX.jpg";

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="exchangeFolderFiles">Exchange folder used for file interoperability in GDT scenario.</param>
        public GDTUnitOfWork(string exchangeFolderFiles, ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
        {
            _exchangeFolderFilesIn = exchangeFolderFiles;
            _exchangeFolderFilesOut = exchangeFolderFiles;
            _exchangeFolderPdfOut = exchangeFolderFiles;
            _exchangeFolderImagesOut = exchangeFolderFiles;
            // Registration happens once per instance, so each GDTUnitOfWork created adds its own
            // closing handler.
            SubscribeToApplicationClosingEvent();
        }
        #endregion

        #region Overriden methods

        /// <summary>
        /// Gets the <see cref="Patient"/> instance from the exchange folder.
        /// Exemplary content of input file: "WPROXXXX.GDT".
        /// </summary>
        protected override async Task<(Patient, ImportProcedureNotes)> GetInitialPatientFromSource()
        {
            // Non-null only when the InputDir registry value exists and WPROXXXX.GDT is present in
            // that directory; otherwise the candidate search below runs.
            string? inFile = GetGdtPathFromRegistry("InputDir", "WPROXXXX.GDT");
            string? outDir = GetGdtPathFromRegistry("OutputDir");
            // An OutputDir value naming a missing directory is ignored and the constructor folder
            // stays in use; the same applies to PdfDir and ImagesDir below.
            if (outDir != null && Directory.Exists(outDir))
            {
                _exchangeFolderFilesOut = outDir;
            }
            string? pdfDir = GetGdtPathFromRegistry("PdfDir");
            if (pdfDir != null && Directory.Exists(pdfDir))
            {
                _exchangeFolderPdfOut = pdfDir;
            }
            string? imagesDir = GetGdtPathFromRegistry("ImagesDir");
            if (imagesDir != null && Directory.Exists(imagesDir))
            {
                _exchangeFolderImagesOut = imagesDir;
            }

            string gdtFileContent;
            if (inFile == null)
            {
                // Search order: exchange folder then app data folder for WPROXXXX.GDT, then the
                // same two folders for WPRONOVAX.GDT. The first existing path wins, so a WPROXXXX
                // file in either folder takes precedence over any WPRONOVAX file.
                var possibleGdtPaths = new List<string>(4)
                {
                    Path.Combine(_exchangeFolderFilesIn, "WPROXXXX.GDT"),
                    Path.Combine(ValneviaUtilities.ValneviaFilePaths.ValneviaSpiroInteroperabilityMainAppDataFolder2x, "WPROXXXX.GDT"),
                    Path.Combine(_exchangeFolderFilesIn, "WPRONOVAX.GDT"),
                    Path.Combine(ValneviaUtilities.ValneviaFilePaths.ValneviaSpiroInteroperabilityMainAppDataFolder2x, "WPRONOVAX.GDT"),
                };

                foreach (var possiblePath in possibleGdtPaths)
                {
                    if (File.Exists(possiblePath))
                    {
                        inFile = possiblePath;
                        // A hit inside the app data folder also redirects the input folder field
                        // to it; a hit elsewhere leaves the field unchanged.
                        if (!possiblePath.StartsWith(ValneviaUtilities.ValneviaFilePaths.ValneviaSpiroInteroperabilityMainAppDataFolder2x)) break;
                        _exchangeFolderFilesIn = ValneviaUtilities.ValneviaFilePaths.ValneviaSpiroInteroperabilityMainAppDataFolder2x;
                        break;
                    }
                }
            }

            // Reached when neither the registry nor any candidate path gave an existing file.
            if (inFile == null)
            {
                throw new ApplicationArgsParsingException("Cannot find the GDT file in the exchange folders");
            }

            // Any read failure is rethrown as ApplicationArgsParsingException with the original as
            // inner exception.
            try
            {
                gdtFileContent = await File.ReadAllTextAsync(inFile);
            }
            catch (Exception ex)
            {
                throw new ApplicationArgsParsingException($"Couldn't get the patient from the exchange folder due to an exception of type {ex.GetType()}", ex);
            }

            try
            {
                var patientAndProcedureNotes = new GDTImporter(gdtFileContent).ConvertToPatient();
                // A birth date equal to today is treated as absent. The error is only shown, and
                // the parsed patient is still returned.
                if (patientAndProcedureNotes.Patient.DateOfBirth.Date == DateTime.Today) ValneviaMessageBox.Instance.ShowErrorMessage("Encountered error while trying to parse the patient folder: \r\nDate of Birth missing in input file");
                return (patientAndProcedureNotes.Patient, patientAndProcedureNotes.ImportProcedureNotes);
            }
            catch (Exception ex)
            {
                // Any failure in parsing, or in showing the message above, becomes
                // PatientNotFoundException with the original as inner exception.
                throw new PatientNotFoundException($"Encountered error while trying to parse the patient folder: {ex.GetType()}", ex);
            }
        }

        /// <summary>
        /// Subscribe to the application closing event through <see cref="ApplicationNotificationCenter.SubscribeOnApplicationClosing"/>.
        /// </summary>
        private void SubscribeToApplicationClosingEvent()
        {
            ApplicationNotificationCenter.SubscribeOnApplicationClosing(async (_, _) =>
            {
                // Deletion comes first and DeleteFile ignores failures, so a locked or missing
                // file never stops the export that follows.
                DeleteFile(_exchangeFolderFilesOut, GdtPreFileName);
                DeleteFile(_exchangeFolderFilesOut, GdtPostFileName);
                DeleteFile(_exchangeFolderPdfOut, PdfFileName);
                DeleteFile(_exchangeFolderImagesOut, FvcImageFileName);
                DeleteFile(_exchangeFolderImagesOut, FvcPostImageFileName);
                DeleteFile(_exchangeFolderImagesOut, FvcVtImageFileName);
                DeleteFile(_exchangeFolderImagesOut, FvcVtPostImageFileName);
                DeleteFile(_exchangeFolderImagesOut, VcImageFileName);
                DeleteFile(_exchangeFolderImagesOut, VcPostImageFileName);
                DeleteFile(_exchangeFolderImagesOut, QuadrantMatrixImageFileName);

                // A context is resolved from the injector here instead of being carried from the
                // constructor.
                var dbContext = DrataRaDependencyInjector.Instance.Resolve<ValneviaDbContext>();
                // Without a session only the deletions above happen.
                if (Session is not null)
                {
                    var sessionId = Session.Id;
                    // Limited to the current session's Id for the current patient, excluding
                    // deleted rows; Patient is assumed non-null whenever Session is set.
                    var sessions = dbContext.Sessions
                        .Where(s => !s.Deleted && s.PatientId == Patient!.Id && s.Id == sessionId)
                        .OrderBy(s => s.DateAndTime)
                        .AsEnumerable()
                        .ToList();

                    // One exporter and one configuration serve both exports; the configuration is
                    // changed in place to IsPost for the second call.
                    var exporter = new GdtExporter();
                    var exportConfiguration = new ExportConfiguration
                    {
                        PdfPath = Path.Combine(_exchangeFolderPdfOut, PdfFileName)
                    };

                    string gdtPreText = exporter.ExportSessions(sessions, exportConfiguration);
                    // An empty export result writes no file, and with the earlier deletion no pre
                    // GDT file is left.
                    if (gdtPreText != "") File.WriteAllText(Path.Combine(_exchangeFolderFilesOut, GdtPreFileName), gdtPreText);

                    exportConfiguration.IsPost = true;
                    exportConfiguration.PdfPath = Path.Combine(_exchangeFolderPdfOut, PdfFileName);
                    string gdtPostText = exporter.ExportSessions(sessions, exportConfiguration);
                    if (gdtPostText != "") File.WriteAllText(Path.Combine(_exchangeFolderFilesOut, GdtPostFileName), gdtPostText);

                    bool renderFvcVtTrialPoints = SettingService.GetBoolean(SettingKey.RenderFVCVTCharacteristicPoints, false);

                    // Every matched session must be a SessionSpiro, otherwise Cast throws during
                    // enumeration. Each iteration writes to the same file names, so with several
                    // sessions the last one's files remain.
                    foreach (var sessionSpiro in sessions.Cast<SessionSpiro>())
                    {
                        //Send pdf
                        var pdfStream = await PrintUtility.GeneratePdfStream(sessionSpiro);
                        WriteStreamToFile(_exchangeFolderPdfOut, PdfFileName, pdfStream);

                        #region send charts

                        // Flow-volume and volume-time charts are produced only when the session
                        // has enabled, undeleted trials.
                        if (sessionSpiro.GetEnabledAndUndeletedTrials().Any())
                        {
                            // Post trials are taken out of the session so the first two charts
                            // show only the remaining trials. They are appended back afterwards,
                            // which places them at the end of Trials.
                            var removedPostTrials = sessionSpiro.Trials.OfType<TrialSpiro>().Where(t => t.PrePostTrial == PrePostTrialCode.Post).ToList();
                            foreach (var postTrial in removedPostTrials) sessionSpiro!.Trials.Remove(postTrial);
                            
                            //Send FVC image
                            var fvcChartStream = RenraLio.WinFormChartUtility.GetImage(ChartType.FVC_FlowVolume, sessionSpiro);
                            WriteStreamToFile(_exchangeFolderImagesOut, FvcImageFileName, fvcChartStream);

                            //Send FVC/VT image
                            var fvcVTChartStream = RenraLio.WinFormChartUtility.GetImage(ChartType.FVC_VolumeTime, sessionSpiro);
                            WriteStreamToFile(_exchangeFolderImagesOut, FvcVtImageFileName, fvcVTChartStream);

                            // Must run before the POST charts, which are rendered from the same
                            // session and need the post trials present again.
                            sessionSpiro!.Trials.AddRange(removedPostTrials);

                            // Send POST FVC image

                            if (sessionSpiro.IsPost(TrialTypeCode.FVC))
                            {
                                // Same chart types as above, now rendered with the full trial list
                                // including post trials.
                                var fvcChartPostStream = RenraLio.WinFormChartUtility.GetImage(ChartType.FVC_FlowVolume, sessionSpiro);
                                WriteStreamToFile(_exchangeFolderImagesOut, FvcPostImageFileName, fvcChartPostStream);

                                //Send FVC/VT image
                                var fvcVTChartPostStream = RenraLio.WinFormChartUtility.GetImage(ChartType.FVC_VolumeTime, sessionSpiro);
                                WriteStreamToFile(_exchangeFolderImagesOut, FvcVtPostImageFileName, fvcVTChartPostStream);
                            }
                        }
                        #endregion

                        #region Send VC image

                        // Null when there are no undeleted pre VC trials, in which case no VC
                        // image is written.
                        var vcChartStream = GenerateVcImageStream(sessionSpiro);
                        if (vcChartStream != null)
                            WriteStreamToFile(_exchangeFolderImagesOut, VcImageFileName, vcChartStream);

                        //Send POST VC image
                        var vcChartPostStream = GenerateVcImageStream(sessionSpiro, isPost: true);
                        if (vcChartPostStream != null)
                            WriteStreamToFile(_exchangeFolderImagesOut, VcPostImageFileName, vcChartPostStream);

                        #endregion

                        #region Send Quadrant Matrix

                        // The default spirometry print type decides whether the quadrant matrix
                        // option is on.
                        var printType = SettingService.GetSingle<PrintType>(SettingKey.Default_Spirometry_Print_Type);
                        var printConfigurationService = new PrintOptionService(printType);
                        bool printAdvancedIndicesTable = printConfigurationService.GetPrintConfiguration().GetOptionValue(PrintOption.ShowQuadrantMatrix);

                        // The quadrant matrix needs Japanese culture, the option enabled, and at
                        // least one undeleted FVC and one undeleted VC trial.
                        if (CultureConfiguration.IsJapanese() && printAdvancedIndicesTable)
                        {
                            var fvcTrials = sessionSpiro.GetUndeletedFVCTrials();
                            var vcTrials = sessionSpiro.GetUndeletedVCTrials();
                            if (fvcTrials.Count > 0 && vcTrials.Count > 0)
                            {
                                var quadrantMatrixStream = RenraLio.WinFormSpiroChartUtility.GetQuadrantMatrixChartImage(sessionSpiro);
                                if (quadrantMatrixStream != null)
                                    WriteStreamToFile(_exchangeFolderImagesOut, QuadrantMatrixImageFileName, quadrantMatrixStream);
                            }
                        }
                        #endregion
                    }
                }

                // Shutting down, so we don't dispose it
            }, true);
        }

        /// <summary>
        /// Swallows every exception, so an invalid path or locked file is skipped silently.
        /// </summary>
        private void DeleteFile(string directory, string fileName)
        {
            try
            {
                File.Delete(Path.Combine(directory, fileName));
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Picks undeleted pre VC trials ordered by BestOrder. The normal chart uses up to three of
        /// them; for example BestOrder 2, 1, 3 gives curves in order 1, 2, 3, and a single trial
        /// gives one curve with two nulls. The POST chart pairs the best pre curve with the best
        /// enabled post VC curve. No pre VC trial means null for both variants.
        /// </summary>
        private static Stream? GenerateVcImageStream(SessionSpiro sessionSpiro, bool isPost = false)
        {
            var vcTrials = new List<TrialSpiro>(sessionSpiro.Trials
                    .FindAll(t => t.TrialType == TrialTypeCode.VC && !t.Deleted)
                    .ConvertAll(t => (TrialSpiro)t)
                    .FindAll(t => t.PrePostTrial == PrePostTrialCode.Pre)
                    .OrderBy(t => t.BestOrder));

            if (vcTrials.Count == 0) return null;

            if (isPost)
            {
                // Null also when the session is not post for VC; if it is but no enabled post VC
                // trial exists, the chart is drawn with the pre curve only.
                if (!sessionSpiro.IsPost(TrialTypeCode.VC)) return null;
                var vcPostTrial = sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.VC)
                    .FindAll(t => t.PrePostTrial == PrePostTrialCode.Post)
                    .OrderBy(t => t.BestOrder)
                    .ElementAtOrDefault(0);
                return RenraLio.WinFormSpiroChartUtility.GetImage(ChartType.VC_VolumeTime,
                    vcTrials[0].CurvePoints,
                    vcPostTrial?.CurvePoints,
                    null, 0, 0, 0, 0, 0, 0, 0, 0, 0, true);
            }

            return RenraLio.WinFormSpiroChartUtility.GetImage(ChartType.VC_VolumeTime,
                vcTrials[0].CurvePoints,
                vcTrials.ElementAtOrDefault(1)?.CurvePoints,
                vcTrials.ElementAtOrDefault(2)?.CurvePoints, 0, 0, 0, 0, 0, 0, 0, 0, 0);
        }

        /// <summary>
        /// Takes ownership and disposes the given stream. Position is reset to 0, so the stream
        /// must be seekable; any existing file at the path is overwritten.
        /// </summary>
        private void WriteStreamToFile(string directory, string fileName, Stream stream)
        {
            using (stream)
            using (var ms = new MemoryStream())
            {
                var filePath = Path.Combine(directory, fileName);
                stream.Position = 0;
                stream.CopyTo(ms);
                File.WriteAllBytes(filePath, ms.ToArray());
            }
        }

        /// <summary>
        /// Reads a value under the GDT interoperability key in HKLM; a missing key or value gives
        /// null. Without fileName the raw value is returned unchecked, so callers test
        /// Directory.Exists; with fileName the combined path is returned only if that file exists.
        /// </summary>
        private static string? GetGdtPathFromRegistry(string registryKey, string? fileName = null)
        {
            using var gdtKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\MIRSPIRO2X\INTEROPERABILITY\GDT");
            if (gdtKey?.GetValue(registryKey) is null)
            {
                return null;
            }

            if (fileName == null)
            {
                return gdtKey.GetValue(registryKey)?.ToString();
            }

            string gdtFilePath = Path.Combine(gdtKey.GetValue(registryKey)!.ToString()!, fileName);
            return File.Exists(gdtFilePath) ? gdtFilePath : null;
        }

        #endregion
    }
}
