/*
 * Exchanges patient data and results with another program through files in an exchange folder. On
 * import, the class reads Patient.srv from the given folder, or from the app-data interoperability
 * folder when the file is absent there, and parses it according to the mode. In read-session mode
 * it also opens the details screen for the stored session whose timestamp matches. In
 * perform-tests mode the constructor registers an application-closing handler. That handler
 * deletes earlier outputs and then writes the current session's results as text files, a PDF and
 * chart images into the same folder. The folder field can change during import, and every later
 * delete and write uses the changed value.
 */
using RenraLio;
using JalbeRo.Enums;
using SyviVia;
using SyviVia.Enums;
using SyviVia.Interfaces.Repositories;
using BradeRio;
using ZalvaZa;
using ZalvaZa.Enums;
using ZalvaZa.Models;
using ZalvaZa.Services;
using ValneviaUtilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DrataRa.Enums;
using DrataRa.Exceptions;
using DrataRa.Helper.Services;
using DrataRa.Helper.Utilities;
using DrataRa.Helpers;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.UnitsOfWork;
using ApplicationNotificationCenter = ValneviaUtilities.ApplicationNotificationCenter;

namespace DrataRa.Services.UnitsOfWork;

public class XChangeProtocolUnitOfWork : SinglePatientUnitOfWork
{
    /// <summary>
    /// Text result files written from the exporter's output; they are deleted again at each close
    /// before new ones are written.
    /// </summary>
    private const string RESULTS_WSP_FILE_NAME = "Results.wsp";
    private const string RESULTS_2ND_BEST_WSP_FILE_NAME = "Results2ndBest.wsp";
    private const string RESULTS_3RD_BEST_WSP_FILE_NAME = "Results3rdBest.wsp";
    private const string RESULTS_POST_BD_WSP_FILE_NAME = "ResultsPostBd.wsp";
    private const string RESULTS_OXI_WSP_FILE_NAME = "ResultsOxi.wsp";
    private const string SPIRO_RESULTS_WSP_FILE_NAME = "SpiroResults.wsp";


    /// <summary>
    /// Binary outputs produced at close from the PDF and chart streams.
    /// </summary>
    private const string PDF_FILE_NAME = "SpiroResults.pdf";
    private const string FVC_IMAGE_FILE_NAME = "Image FVC.jpg";
    private const string FVC_VT_IMAGE_FILE_NAME = "Image FVC_VT.jpg";
    private const string FVC_POST_IMAGE_FILE_NAME = "Image FVC_POST.jpg";
    private const string QUADRANT_MATRIX_IMAGE_FILE_NAME = "Image Quadrant Matrix.jpg";
    private const string VC_IMAGE_FILE_NAME = "Image VC.jpg";
    private const string OXI_IMAGE_FILE_NAME = "Image OXI.jpg";
    /// <summary>
    /// Not readonly because the import falls back to the app-data folder when Patient.srv is
    /// missing from the given folder.
    /// </summary>
    private string _exchangeFolder;
    private readonly XProtocolMode _mode;
    /// <summary>
    /// Set during import and read by the closing handler, which uses it to decide whether the
    /// exported patient code is replaced by the interoperability id.
    /// </summary>
    private ProtocolExportedMainId _mainIdToExport;

    public XChangeProtocolUnitOfWork(string exchangeFolder,
                                     XProtocolMode mode,
                                     ValneviaDbContext dbContext,
                                     ILogEntryRepository logEntryRepository) : base(dbContext,
                                                                                    logEntryRepository)
    {
        _exchangeFolder = exchangeFolder;
        _mode = mode;
        // The handler is registered before Initialize runs; it reads Patient and Session only when
        // the application closes, so it sees whatever values they hold at that time.
        SubscribeToApplicationClosingEvent();
    }

    protected override async Task<(Patient, ImportProcedureNotes)> GetInitialPatientFromSource()
    {
        string xmlContent;

        try
        {
            if (File.Exists(Path.Combine(_exchangeFolder,
                                         "Patient.srv")))
            {
                // The given folder is used when it holds Patient.srv; otherwise the folder field
                // is switched for the rest of the object's life.
                xmlContent = await File.ReadAllTextAsync(Path.Combine(_exchangeFolder,
                                                                      "Patient.srv"));
            }
            else
            {
                _exchangeFolder = ValneviaFilePaths.ValneviaSpiroInteroperabilityMainAppDataFolder2x;
                xmlContent = await File.ReadAllTextAsync(Path.Combine(_exchangeFolder,
                                                                      "Patient.srv"));
            }
        }
        catch (Exception e)
        {
            // Any read failure, including a missing file in the fallback folder, is rewrapped with
            // the original exception attached.
            throw new ApplicationArgsParsingException($"Couldn't get the patient from the exchange folder from registry due to an exception of type {e.GetType()}",
                                                      e);
        }

        try
        {
            XProtocolPatient xProtocolPatient = new WxpImporter(xmlContent,
                                                                _mode).ConvertToPatient();

            // In read-session mode the file must carry a session timestamp; missing timestamps and
            // unmatched sessions both throw.
            if (_mode == XProtocolMode.READ_SESSION)
            {
                if (xProtocolPatient.SessionDateAndTime is null)
                {
                    throw new ApplicationArgsParsingException("Session date and time from x protocol file was null");
                }

                Session? session = LoadSessionToShow((DateTime)xProtocolPatient.SessionDateAndTime);
                if (session is null)
                {
                    throw new SessionNotFoundException("Couldn't find saved session with given date and time");
                }

                // The details screen is opened while the patient is still being read, before
                // Initialize synchronizes it with the database.
                SessionLoadUtility.LoadSessionDetailsScreen(session);
            }

            _mainIdToExport = xProtocolPatient.ImportProcedureNotes.MainId;
            // The input file is removed only after a successful parse. DeleteFile ignores any
            // failure to delete.
            DeleteFile(Path.Combine(_exchangeFolder,
                                    "Patient.SRV"));
            return (xProtocolPatient.Patient!, xProtocolPatient.ImportProcedureNotes);
        }
        catch (Exception e)
        {
            // Every failure inside this block, including the parsing and session-not-found
            // exceptions thrown above, reaches callers as PatientNotFoundException.
            throw new PatientNotFoundException($"Encountered error while trying to parse the patient folder: {e.GetType()}",
                                               e);
        }
    }

    protected override void MapPatientFromExternalSourceToPatientFromDatabase(Patient patientFromExternalSource,
                                                                              Patient patientFromDatabase,
                                                                              ImportProcedureNotes importProcedureNotes)
    {
        // The base mapping runs first, so the recalculation check and the shared field copy happen
        // there before ethnicity is assigned here.
        base.MapPatientFromExternalSourceToPatientFromDatabase(patientFromExternalSource,
                                                               patientFromDatabase,
                                                               importProcedureNotes);
        patientFromDatabase.Ethnicity = patientFromExternalSource.Ethnicity;
    }

    /// <summary>
    /// Matches the first non-deleted session of any patient whose time lies within one second after
    /// the given time, both ends included. For example, a file time of 10:15:30 matches stored
    /// times from 10:15:30 up to 10:15:31.
    /// </summary>
    private Session? LoadSessionToShow(DateTime sessionDateAndTime)
    {
        Session? session = Set<Session>()
                          .FirstOrDefault(s => s.Deleted == false && s.DateAndTime >= sessionDateAndTime &&
                                               s.DateAndTime <= sessionDateAndTime.AddSeconds(1));
        return session;
    }

    private void SubscribeToApplicationClosingEvent()
    {
        // The handler is registered only in perform-tests mode; read-session mode produces no
        // output files.
        if (_mode == XProtocolMode.PERFORM_TESTS)
        {
            ApplicationNotificationCenter.SubscribeOnApplicationClosing(async (_,
                                                                               _) =>
                                                                        {
                                                                            // Earlier outputs are removed first, so after a
                                                                            // close the folder holds only files from this close,
                                                                            // or none at all when there is nothing to export.
                                                                            DeleteFile(RESULTS_WSP_FILE_NAME);
                                                                            DeleteFile(RESULTS_2ND_BEST_WSP_FILE_NAME);
                                                                            DeleteFile(RESULTS_3RD_BEST_WSP_FILE_NAME);
                                                                            DeleteFile(RESULTS_POST_BD_WSP_FILE_NAME);
                                                                            DeleteFile(RESULTS_OXI_WSP_FILE_NAME);
                                                                            DeleteFile(SPIRO_RESULTS_WSP_FILE_NAME);

                                                                            DeleteFile(PDF_FILE_NAME);
                                                                            DeleteFile(FVC_IMAGE_FILE_NAME);
                                                                            DeleteFile(FVC_VT_IMAGE_FILE_NAME);
                                                                            DeleteFile(FVC_POST_IMAGE_FILE_NAME);
                                                                            DeleteFile(VC_IMAGE_FILE_NAME);
                                                                            DeleteFile(OXI_IMAGE_FILE_NAME);
                                                                            DeleteFile(QUADRANT_MATRIX_IMAGE_FILE_NAME);

                                                                            // No export happens when there is no patient or
                                                                            // session.
                                                                            if (Patient is null || Session is null)
                                                                            {
                                                                                return;
                                                                            }

                                                                            int sessionId = Session.Id;
                                                                            var sessionList = new List<Session>();

                                                                            // The handler uses its own context from the
                                                                            // dependency injector, disposed when the handler
                                                                            // ends, instead of the unit of work's context.
                                                                            using var dbContext =
                                                                                DrataRaDependencyInjector.Instance
                                                                                   .Resolve<ValneviaDbContext>();

                                                                            // The same session id is looked up in both the
                                                                            // spirometry and the oximetry sets, filtered by the
                                                                            // current patient and by non-deleted rows, so zero,
                                                                            // one or two sessions can be found.
                                                                            SessionSpiro? foundSessionSpiro = dbContext.SessionsSpiro.Where(s => s.Deleted == false &&
                                                                                                                                       s.PatientId ==
                                                                                                                                       Patient.Id &&
                                                                                                                                       s.Id ==
                                                                                                                                       sessionId)
                                                                                                                  .OrderBy(s => s.DateAndTime)
                                                                                                                  .LastOrDefault();
                                                                            SessionOxi? foundSessionOxi = dbContext.SessionsOxi.Where(s => s.Deleted == false &&
                                                                                                                                     s.PatientId ==
                                                                                                                                     Patient.Id &&
                                                                                                                                     s.Id ==
                                                                                                                                     sessionId)
                                                                                                              .OrderBy(s => s.DateAndTime)
                                                                                                              .LastOrDefault();

                                                                            if (foundSessionSpiro != null)
                                                                            {
                                                                                sessionList.Add(foundSessionSpiro);
                                                                            }

                                                                            if (foundSessionOxi != null)
                                                                            {
                                                                                sessionList.Add(foundSessionOxi);
                                                                            }

                                                                            if (sessionList.Count ==0)
                                                                            {
                                                                                return;
                                                                            }
                                                                            // Every set of data files writes to the same six
                                                                            // names, so a later entry overwrites an earlier one.
                                                                            // Empty contents are skipped, however, so a file
                                                                            // from an earlier entry can remain.
                                                                            List<WXPDataFiles> dataFiles =
                                                                                new WXPExporter().ExportSessions(sessionList);
                                                                            foreach (WXPDataFiles file in dataFiles)
                                                                            {
                                                                                WriteResultToFile(RESULTS_WSP_FILE_NAME,
                                                                                                  file.Results);
                                                                                WriteResultToFile(RESULTS_2ND_BEST_WSP_FILE_NAME,
                                                                                                  file.Results2ndBest);
                                                                                WriteResultToFile(RESULTS_3RD_BEST_WSP_FILE_NAME,
                                                                                                  file.Results3rdBest);
                                                                                WriteResultToFile(RESULTS_POST_BD_WSP_FILE_NAME,
                                                                                                  file.ResultsPostBd);
                                                                                WriteResultToFile(RESULTS_OXI_WSP_FILE_NAME,
                                                                                                  file.ResultsOxi);
                                                                                WriteResultToFile(SPIRO_RESULTS_WSP_FILE_NAME,
                                                                                                  file.SpiroResults);
                                                                            }

                                                                            // Read once and applied to both flow-volume charts
                                                                            // below; the volume-time charts always pass false.
                                                                            bool usePredictedArea = SettingService.GetBoolean(SettingKey.Use_Predicted_Area);

                                                                            foreach (Session session in sessionList)
                                                                            {
                                                                                // Each exported session gets patient details built
                                                                                // from the current Patient.
                                                                                session.PatientDetails = new PatientDetails(Patient);
                                                                                if (session is SessionSpiro sessionSpiro)
                                                                                {
                                                                                    // The exported patient code is replaced only when
                                                                                    // the import asked for the interoperability id as
                                                                                    // the main id and that id is not blank.
                                                                                    if (_mainIdToExport == ProtocolExportedMainId.InteroperabilityId
                                                                                        && !string.IsNullOrWhiteSpace(sessionSpiro.Patient
                                                                                                                                  .InteroperabilityId))
                                                                                    {
                                                                                        sessionSpiro.Patient.Code = sessionSpiro.Patient
                                                                                            .InteroperabilityId;
                                                                                    }

                                                                                    // The PDF, the FVC charts and the optional quadrant
                                                                                    // chart are produced only when the session has at
                                                                                    // least one enabled, undeleted FVC trial.
                                                                                    if (sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC)
                                                                                                    .Count>0)
                                                                                    {
                                                                                        Stream pdfStream = await PrintUtility.GeneratePdfStream(sessionSpiro);
                                                                                        WriteStreamToFile(PDF_FILE_NAME,
                                                                                                          pdfStream);

                                                                                        var settingService = new PrintOptionService(PrintType.FVC_ATS_STANDARD);
                                                                                        // Read from the print configuration of the standard
                                                                                        // FVC print type and passed as the
                                                                                        // show-only-best-curve argument of each FVC chart.
                                                                                        bool showThreeLastCurvesAsBestTimesCurves = settingService
                                                                                           .GetPrintConfiguration()
                                                                                           .GetOptionValue(PrintOption.ShowOnlyBestCurve);
                                                                                        // Post trials and VC trials are taken out of the
                                                                                        // session so that the next two charts are generated
                                                                                        // without them.
                                                                                        List<TrialSpiro> pBdTrials = sessionSpiro.Trials
                                                                                                                                 .OfType<TrialSpiro>()
                                                                                                                                 .Where(t =>
                                                                                                                                            t.PrePostTrial ==
                                                                                                                                            PrePostTrialCode
                                                                                                                                               .Post ||
                                                                                                                                            t.TrialType ==
                                                                                                                                            TrialTypeCode
                                                                                                                                               .VC)
                                                                                                                                 .ToList();
                                                                                        foreach (Trial pBdTrial in pBdTrials)
                                                                                        {
                                                                                            sessionSpiro.Trials.Remove(pBdTrial);
                                                                                        }

                                                                                        Stream fvcChartStream =
                                                                                            RenraLio.WinFormSpiroChartUtility
                                                                                                       .GenerateChartStream(TrialTypeCode.FVC,
                                                                                                                            ChartType.FVC_FlowVolume,
                                                                                                                            sessionSpiro,
                                                                                                                            showThreeLastCurvesAsBestTimesCurves,
                                                                                                                            usePredictedArea: usePredictedArea);
                                                                                        WriteStreamToFile(FVC_IMAGE_FILE_NAME,
                                                                                                          fvcChartStream);

                                                                                        Stream fvcVtChartStream =
                                                                                            RenraLio.WinFormSpiroChartUtility.GenerateChartStream(TrialTypeCode.FVC,
                                                                                                chartType: ChartType.FVC_VolumeTime,
                                                                                                sessionSpiro: sessionSpiro,
                                                                                                showOnlyBestCurve: showThreeLastCurvesAsBestTimesCurves,
                                                                                                usePredictedArea: false);
                                                                                        WriteStreamToFile(FVC_VT_IMAGE_FILE_NAME,
                                                                                                          fvcVtChartStream);


                                                                                        // The removed trials are appended again, at the end
                                                                                        // of the list, before the post chart is drawn.
                                                                                        sessionSpiro.Trials.AddRange(pBdTrials);
                                                                                        // The post flow-volume chart uses the same arguments
                                                                                        // as the first flow-volume chart, but now with the
                                                                                        // post trials back in the session.
                                                                                        if (sessionSpiro.IsPost(TrialTypeCode.FVC))
                                                                                        {
                                                                                            Stream fvcPostChartScream =
                                                                                                RenraLio.WinFormSpiroChartUtility
                                                                                                           .GenerateChartStream(TrialTypeCode.FVC,
                                                                                                                                ChartType.FVC_FlowVolume,
                                                                                                                                sessionSpiro,
                                                                                                                                showThreeLastCurvesAsBestTimesCurves,
                                                                                                                                usePredictedArea: usePredictedArea);
                                                                                            WriteStreamToFile(FVC_POST_IMAGE_FILE_NAME,
                                                                                                              fvcPostChartScream);
                                                                                        }


                                                                                        // The quadrant matrix image is produced only under
                                                                                        // Japanese culture, and only when the session has
                                                                                        // both undeleted FVC and undeleted VC trials.
                                                                                        if (CultureConfiguration.IsJapanese())
                                                                                        {
                                                                                            List<TrialSpiro> fvcTrials =
                                                                                                sessionSpiro.GetUndeletedFVCTrials();
                                                                                            List<TrialSpiro> vcTrials =
                                                                                                sessionSpiro.GetUndeletedVCTrials();
                                                                                            if (fvcTrials.Count > 0 && vcTrials.Count > 0)
                                                                                            {
                                                                                                Stream fvcQuadrantMatrixChartScream = RenraLio
                                                                                                                                      .WinFormSpiroChartUtility
                                                                                                                                      .GetQuadrantMatrixChartImage(sessionSpiro);
                                                                                                WriteStreamToFile(QUADRANT_MATRIX_IMAGE_FILE_NAME,
                                                                                                                  fvcQuadrantMatrixChartScream);
                                                                                            }
                                                                                        }
                                                                                    }

                                                                                    // Checked independently of the FVC block, so a
                                                                                    // session with only VC trials still gets its VC
                                                                                    // image.
                                                                                    if (sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.VC)
                                                                                                    .Count >0)
                                                                                    {
                                                                                        // Uses the show-only-best-curve option of the VC
                                                                                        // print type, which can differ from the FVC setting
                                                                                        // above.
                                                                                        var settingService = new PrintOptionService(PrintType.VC_STANDARD);
                                                                                        bool showThreeLastCurvesAsBestTimesCurves =
                                                                                            settingService.GetPrintConfiguration()
                                                                                                          .GetOptionValue(PrintOption
                                                                                                              .ShowOnlyBestCurve);
                                                                                        Stream vcChartScream =
                                                                                            RenraLio.WinFormSpiroChartUtility.GenerateChartStream(TrialTypeCode.VC,
                                                                                                ChartType
                                                                                                   .VC_VolumeTime,
                                                                                                sessionSpiro,
                                                                                                showThreeLastCurvesAsBestTimesCurves,
                                                                                                usePredictedArea: false);
                                                                                        WriteStreamToFile(VC_IMAGE_FILE_NAME,
                                                                                                          vcChartScream);
                                                                                    }
                                                                                }
                                                                                else if (session is SessionOxi)
                                                                                {
                                                                                    // Oximetry sessions produce only a single chart
                                                                                    // image, with no text or PDF output from this loop.
                                                                                    Stream oxiChartStream =
                                                                                        RenraLio.WinFormChartUtility.GetImage(ChartType
                                                                                                                                    .OXY_SpO2Bpm,
                                                                                                                                 session,
                                                                                                                                 ChartImageFileFormat.JPEG);
                                                                                    WriteStreamToFile(OXI_IMAGE_FILE_NAME,
                                                                                                      oxiChartStream);
                                                                                }
                                                                            }
                                                                        },
                                                                        true);
        }
    }

    /// <summary>
    /// Resolves the name against the current exchange folder, so a fallback made during import also
    /// applies here. Missing files and delete failures are ignored.
    /// </summary>
    private void DeleteFile(string fileName)
    {
        try
        {
            string filePath = Path.Combine(_exchangeFolder,
                                           fileName);
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Null or empty content leaves any existing file as it is; otherwise the file is created or
    /// overwritten.
    /// </summary>
    private void WriteResultToFile(string fileName,
                                   string fileContent)
    {
        if (string.IsNullOrEmpty(fileContent))
        {
            return;
        }

        string filePath = Path.Combine(_exchangeFolder,
                                       fileName);
        File.WriteAllText(filePath,
                          fileContent);
    }

    /// <summary>
    /// Takes ownership of the stream and disposes it. The stream is rewound to the start before
    /// copying, so the full content is written whatever its position was, which requires a seekable
    /// stream.
    /// </summary>
    private void WriteStreamToFile(string fileName,
                                   Stream stream)
    {
        using Stream sourceStream = stream;
        using var memoryStream = new MemoryStream();
        string filePath = Path.Combine(_exchangeFolder,
                                       fileName);
        stream.Position = 0;
        stream.CopyTo(memoryStream);
        File.WriteAllBytes(filePath,
                           memoryStream.ToArray());
    }
}
