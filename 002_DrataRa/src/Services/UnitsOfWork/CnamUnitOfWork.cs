/*
 * Reads a patient request file from an exchange folder and turns it into a patient plus import
 * notes. In test-performing mode it also writes result files and chart images back into that
 * folder when the application closes. GetInitialPatientFromSource runs first: it fills the study
 * and operator ids and may replace the folder. The closing handler registered by the constructor
 * later reads that state, together with the base class's Patient and Session. Every output goes
 * through GetOutputPath, which adds the study id to the base name and keeps the file inside the
 * folder. DeleteFile clears earlier outputs matching name*ext before new ones are written.
 */
using RenraLio;
using JalbeRo.Enums;
using SyviVia;
using SyviVia.Enums;
using SyviVia.Interfaces.Repositories;
using BradeRio;
using ZalvaZa.Enums;
using ZalvaZa.Models;
using ZalvaZa.Services;
using ValneviaUtilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DrataRa.Exceptions;
using DrataRa.Helper.Services;
using DrataRa.Helper.Utilities;
using DrataRa.Helpers.Services;
using DrataRa.Properties;

namespace DrataRa.Services.UnitsOfWork;

public class CnamUnitOfWork : SinglePatientUnitOfWork
{
    /// <summary>
    /// Taken from the parsed import notes; when set, output file names get it as a suffix and
    /// exported spirometry sessions get it as the patient's study id.
    /// </summary>
    private string? _idStudy;
    /// <summary>
    /// Taken from the parsed import notes; when set, it replaces the Doctor of each exported
    /// session.
    /// </summary>
    private string? _idOperator;
    /// <summary>
    /// Not readonly because GetInitialPatientFromSource may switch it to the fallback folder; every
    /// later read, write and delete uses the value it holds at that time.
    /// </summary>
    private string _exchangeFolder;
    /// <summary>
    /// Passed to the importer, and only PERFORM_TESTS registers the closing-time cleanup and
    /// export.
    /// </summary>
    private readonly XProtocolMode _mode;

    #region File names

    /// <summary>
    /// Each base name below is written as name-studyId.ext when a study id is known, e.g.
    /// Results.wsp with study id 42 becomes Results-42.wsp.
    /// </summary>
    private const string PDF_FILE_NAME = "SpiroResults.pdf";
    private const string VC_IMAGE_FILE_NAME = "Image VC.jpg";
    private const string FVC_IMAGE_FILE_NAME = "Image FVC.jpg";
    private const string RESULTS_WSP_FILE_NAME = "Results.wsp";
    private const string OXI_IMAGE_FILE_NAME = "Image OXI.jpg";
    private const string FVC_VT_IMAGE_FILE_NAME = "Image FVC_VT.jpg";
    private const string RESULTS_OXI_WSP_FILE_NAME = "ResultsOxi.wsp";
    private const string FVC_POST_IMAGE_FILE_NAME = "Image FVC_POST.jpg";
    private const string SPIRO_RESULTS_WSP_FILE_NAME = "SpiroResults.wsp";
    private const string RESULTS_POST_BD_WSP_FILE_NAME = "ResultsPostBd.wsp";
    private const string RESULTS_2ND_BEST_WSP_FILE_NAME = "Results2ndBest.wsp";
    private const string RESULTS_3RD_BEST_WSP_FILE_NAME = "Results3rdBest.wsp";

    #endregion

    /// <summary>
    /// The closing handler is registered here, so each instance subscribes once, and only in
    /// test-performing mode.
    /// </summary>
    public CnamUnitOfWork(string exchangeFolder, XProtocolMode mode, ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
    {
        _mode = mode;
        _exchangeFolder = exchangeFolder;
        SubscribeToApplicationClosingEvent();
    }

    protected override async Task<(Patient?, ImportProcedureNotes?)> GetInitialPatientFromSource()
    {
        string wxpString;
        try
        {
            // If the configured folder has no Patient.srv, the field is switched to the fallback
            // application-data folder and the file is read from there without a further check, so
            // a file missing from both places surfaces as the read exception wrapped below.
            if (File.Exists(Path.Combine(_exchangeFolder, "Patient.srv")))
                wxpString = await File.ReadAllTextAsync(Path.Combine(_exchangeFolder, "Patient.srv"));
            else
            {
                _exchangeFolder = ValneviaFilePaths.ValneviaSpiroInteroperabilityMainAppDataFolder2x;
                wxpString = await File.ReadAllTextAsync(Path.Combine(_exchangeFolder, "Patient.srv"));

            }
        }
        catch (Exception wxpReadException)
        {
            throw new ApplicationArgsParsingException($"Couldn't get the patient from the exchange folder from registry due to an exception of type {wxpReadException.GetType()}", wxpReadException);
        }

        try
        {
            // Parsing and capturing the ids happen before the request file is deleted, so a parse
            // failure leaves the file in place and is rethrown as a patient-not-found error.
            XProtocolPatient xProtocolPatient = new WxpImporter(wxpString, _mode).ConvertToPatient();
            _idStudy = xProtocolPatient.ImportProcedureNotes.IdStudy;
            _idOperator = xProtocolPatient.ImportProcedureNotes.IdOperator;
            // With isExactName, this exact path is deleted if it exists; otherwise DeleteFile
            // falls through to removing every Patient*.SRV match in the exchange folder.
            DeleteFile(Path.Combine(_exchangeFolder, "Patient.SRV"), true);
            return (xProtocolPatient.Patient, xProtocolPatient.ImportProcedureNotes);
        }
        catch (Exception exception)
        {
            throw new PatientNotFoundException(string.Format(AppResources4.ErrorDuringPatientParsing, exception.GetType()), exception);
        }
    }

    protected override void MapPatientFromExternalSourceToPatientFromDatabase(Patient patientFromExternalSource, Patient patientFromDatabase, ImportProcedureNotes importProcedureNotes)
    {
        // After the shared base mapping, ethnicity is additionally copied from the imported
        // patient onto the stored one.
        base.MapPatientFromExternalSourceToPatientFromDatabase(patientFromExternalSource, patientFromDatabase, importProcedureNotes);
        patientFromDatabase.Ethnicity = patientFromExternalSource.Ethnicity;
    }

    #region WxpCnam

    private void SubscribeToApplicationClosingEvent()
    {
        // Outside test-performing mode nothing is cleaned up or exported at closing.
        if (_mode == XProtocolMode.PERFORM_TESTS)
        {
            ApplicationNotificationCenter.SubscribeOnApplicationClosing(async (_, _) =>
            {
                // Old outputs are cleared first, even when no session is exported below; because
                // DeleteFile matches name*ext, Results.wsp also removes ResultsOxi.wsp,
                // Results2ndBest.wsp and any study-id variants.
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

                // Without a loaded patient and session, closing only performs the cleanup above.
                if (Patient == null || Session == null)
                    return;

                int sessionId = Session.Id;
                List<Session> sessions = [];

                using ValneviaDbContext valneviaDbContext = DrataRaDependencyInjector.Instance.Resolve<ValneviaDbContext>();
                // Both tables are queried with the same id through a fresh context, so a
                // spirometry and an oximetry session sharing it would both be exported; deleted
                // sessions and those of another patient are skipped.
                SessionSpiro? latestSessionSpiro = valneviaDbContext.SessionsSpiro
                    .Where(s => !s.Deleted && s.PatientId == Patient.Id && s.Id == sessionId)
                    .OrderBy(s => s.DateAndTime)
                    .LastOrDefault();

                SessionOxi? latestSessionOxi = valneviaDbContext.SessionsOxi
                    .Where(s => !s.Deleted && s.PatientId == Patient.Id && s.Id == sessionId)
                    .OrderBy(s => s.DateAndTime)
                    .LastOrDefault();

                if (latestSessionSpiro != null)
                    sessions.Add(latestSessionSpiro);

                if (latestSessionOxi != null)
                    sessions.Add(latestSessionOxi);

                // If neither query found the session, nothing is written after the cleanup.
                if (sessions.Count == 0)
                    return;

                List<WXPDataFiles> result = new WXPExporter().ExportSessions(sessions);

                #region WXP Export

                // Every file set writes to the same names, so with several sets the last one wins;
                // WriteResultToFile skips null or empty content, so the null-forgiving operators
                // do not lead to a failed write.
                foreach (WXPDataFiles files in result)
                {
                    WriteResultToFile(RESULTS_WSP_FILE_NAME, files.Results!);
                    WriteResultToFile(RESULTS_2ND_BEST_WSP_FILE_NAME, files.Results2ndBest!);
                    WriteResultToFile(RESULTS_3RD_BEST_WSP_FILE_NAME, files.Results3rdBest!);
                    WriteResultToFile(RESULTS_POST_BD_WSP_FILE_NAME, files.ResultsPostBd!);
                    WriteResultToFile(RESULTS_OXI_WSP_FILE_NAME, files.ResultsOxi!);
                    WriteResultToFile(SPIRO_RESULTS_WSP_FILE_NAME, files.SpiroResults!);
                }

                #endregion

                // Read once and used for the FVC flow-volume charts; the VC chart passes false
                // instead.
                bool usePredictedArea = SettingService.GetBoolean(SettingKey.Use_Predicted_Area)!;
                #region Image Export
                foreach (Session session in sessions)
                {
                    // These assignments change the reloaded session objects only in memory;
                    // nothing in this handler saves the context.
                    if (_idOperator != null)
                        session.Doctor = _idOperator;
                    
                    session.PatientDetails = new PatientDetails(Patient);

                    if (session is SessionSpiro sessionSpirometry)
                    {
                        if (_idStudy != null)
                            session.Patient.StudyID = _idStudy;
                        #region Spirometry Files

                        // The PDF and FVC images are produced only when at least one enabled,
                        // undeleted FVC trial exists.
                        if (sessionSpirometry.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC).Count > 0)
                        {
                            // Rendered before the trials below are removed, so the PDF is built
                            // from the full trial list.
                            Stream stream = await PrintUtility.GeneratePdfStream(sessionSpirometry);
                            WriteStreamToFile(PDF_FILE_NAME, stream);

                            bool isPatientDifferenceExclusive = new PrintOptionService(PrintType.FVC_ATS_STANDARD).GetPrintConfiguration().GetOptionValue(PrintOption.ShowOnlyBestCurve);
                            // Post and VC trials are taken out of the session so the two FVC
                            // charts are drawn from the remaining trials only; they are appended
                            // back afterwards, so their place in the list may change.
                            List<TrialSpiro> eliminableTrials = sessionSpirometry.Trials.OfType<TrialSpiro>()
                                .Where(t => t.PrePostTrial is PrePostTrialCode.Post || t.TrialType is TrialTypeCode.VC)
                                .ToList();

                            foreach (Trial trial in eliminableTrials)
                            {
                                sessionSpirometry.Trials.Remove(trial);
                            }

                            Stream fvcImage = WinFormSpiroChartUtility.GenerateChartStream(TrialTypeCode.FVC, ChartType.FVC_FlowVolume, sessionSpirometry, isPatientDifferenceExclusive, usePredictedArea);
                            WriteStreamToFile(FVC_IMAGE_FILE_NAME, fvcImage);

                            Stream fvcvtImage = WinFormSpiroChartUtility.GenerateChartStream(TrialTypeCode.FVC, ChartType.FVC_VolumeTime, sessionSpirometry, isPatientDifferenceExclusive);
                            WriteStreamToFile(FVC_VT_IMAGE_FILE_NAME, fvcvtImage);

                            // Restored before the post check, so IsPost and the post chart see the
                            // full trial list again.
                            sessionSpirometry.Trials.AddRange(eliminableTrials);

                            if (sessionSpirometry.IsPost(TrialTypeCode.FVC))
                            {
                                // Same chart type as the first FVC image, but generated with the
                                // post trials present.
                                Stream fvcpostImage = WinFormSpiroChartUtility.GenerateChartStream(TrialTypeCode.FVC, ChartType.FVC_FlowVolume, sessionSpirometry, isPatientDifferenceExclusive, usePredictedArea);
                                WriteStreamToFile(FVC_POST_IMAGE_FILE_NAME, fvcpostImage);
                            }
                        }

                        if (sessionSpirometry.GetEnabledAndUndeletedTrials(TrialTypeCode.VC).Count > 0)
                        {
                            // Uses the VC print configuration's best-curve option rather than the
                            // FVC one read above.
                            bool isPatientDifferenceExclusive = new PrintOptionService(PrintType.VC_STANDARD).GetPrintConfiguration().GetOptionValue(PrintOption.ShowOnlyBestCurve);

                            Stream vcImage = WinFormSpiroChartUtility.GenerateChartStream(TrialTypeCode.VC, ChartType.VC_VolumeTime, sessionSpirometry, isPatientDifferenceExclusive, false);
                            WriteStreamToFile(VC_IMAGE_FILE_NAME, vcImage);
                        }

                        #endregion
                    }
                    else if (session is SessionOxi)
                    {
                        // Oximetry sessions get a single JPEG chart.
                        Stream oxiImage = WinFormChartUtility.GetImage(ChartType.OXY_SpO2Bpm, session, ChartImageFileFormat.JPEG);
                        WriteStreamToFile(OXI_IMAGE_FILE_NAME, oxiImage);
                    }
                }

                #endregion
            }, true);
        }
    }

    /// <summary>
    /// Example: Image FVC.jpg with study id 7 gives Image FVC-7.jpg; without a study id the base
    /// name is returned unchanged.
    /// </summary>
    private string GetFileNameWithStudyId(string baseFileName)
    {
        if (_idStudy == null)
            return baseFileName;

        string name = Path.GetFileNameWithoutExtension(baseFileName);
        string ext = Path.GetExtension(baseFileName);
        return name + "-" + _idStudy + ext;
    }

    /// <summary>
    /// When isExactName is false, or the exact file does not exist, every file in the exchange
    /// folder matching name*ext is deleted. Per-file errors are logged so one undeletable file does
    /// not stop the rest, and the outer catch logs errors such as a missing folder.
    /// </summary>
    private void DeleteFile(string baseFileName, bool isExactName = false)
    {
        try
        {
            if (isExactName)
            {
                if (File.Exists(baseFileName))
                {
                    File.Delete(baseFileName);
                    return;
                }
            }
            string name = Path.GetFileNameWithoutExtension(baseFileName);
            string ext = Path.GetExtension(baseFileName);
            string pattern = name + "*" + ext;
            
            foreach (string file in Directory.GetFiles(_exchangeFolder, pattern))
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception e)
                {
                    SeltaVel.ValneviaLogger.WriteErrorLog(e);
                }
            }
        }
        catch (Exception e)
        {
            SeltaVel.ValneviaLogger.WriteErrorLog(e);
        }
    }

    private void WriteResultToFile(string fileName, string fileContent)
    {
        // Null or empty content writes no file, so a result cleared at the start of closing stays
        // absent.
        if (string.IsNullOrEmpty(fileContent))
            return;

        File.WriteAllText(GetOutputPath(fileName), fileContent);
    }

    private string GetOutputPath(string fileName)
    {
        string fileNameWithStudyId = GetFileNameWithStudyId(fileName);
        // An empty exchange folder resolves to the current directory.
        string baseFolder = Path.GetFullPath(string.IsNullOrEmpty(_exchangeFolder) ? "." : _exchangeFolder);
        string outputPath = Path.GetFullPath(Path.Combine(baseFolder, fileNameWithStudyId));
        // The resolved file must sit directly in the base folder, compared case-insensitively; a
        // study id such as a/b gives Results-a/b.wsp, whose parent is a subfolder, so this throws
        // instead of writing there.
        if (!string.Equals(Path.GetDirectoryName(outputPath), Path.TrimEndingDirectorySeparator(baseFolder), StringComparison.OrdinalIgnoreCase))
            throw new IOException($"The output file name '{fileNameWithStudyId}' does not resolve to a file inside the exchange folder.");
        return outputPath;
    }

    private void WriteStreamToFile(string fileName, Stream stream)
    {
        using MemoryStream emailStream = new();
        string outputPath = GetOutputPath(fileName);
        // The source is rewound before copying, so a stream left at its end after generation still
        // yields its full content; this needs a seekable stream.
        stream.Position = 0;
        stream.CopyTo(emailStream);
        // Any existing file at the output path is overwritten.
        File.WriteAllBytes(outputPath, emailStream.ToArray());
    }

    #endregion
}
