/*
 * Runs an export of selected sessions on a BackgroundWorker and exposes its progress, its result
 * and its error state as bindable properties. For PDF and the default formats it hands the work to
 * a resolved ExecuteExportUnitOfWork and listens to its events. For the database format it builds
 * a new SQLite file itself and copies rows into it in a fixed order: users, settings, risk
 * factors, symptoms, worklists and devices, then sessions with their patients, then calibrations.
 * Later steps look up rows that earlier steps saved, matching them by username, code, serial
 * number, description or name, so the order matters. Every step reports progress through
 * ExecuteUnitOfWorkProgress, and failures end in message boxes, log entries or the two error
 * flags.
 */
using Microsoft.EntityFrameworkCore;
using BradeRio;
using ValneviaUtilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using DrataRa.Models.EventArgs;
using DrataRa.Services.DbAppContextFactory.Interface;
using DrataRa.Services.UnitsOfWork;
using DrataRa.Views;
using SymeTro.Utility;

namespace DrataRa.ViewModels
{
    public class ExecuteExportViewModel : DesertViewModel
    {
        /// <summary>
        /// Last progress value reported, used as a 0 to 100 percentage by the database export
        /// steps.
        /// </summary>
        private int _exportingTrialPercentage;
        private string _exportingTrialTextualPercentage;
        /// <summary>
        /// Created in the constructor and handed out through ExportingBackgroundWorker, so a view
        /// can subscribe to its ProgressChanged and RunWorkerCompleted events before Export starts
        /// it.
        /// </summary>
        private BackgroundWorker _exportingBackgroundWorker;
        private bool _downloaded;
        /// <summary>
        /// Set only by LogErrors. Nothing in this class sets it back to false, so
        /// WarningErrorsMessage stays non-null for the life of the instance once it is set.
        /// </summary>
        private bool _warningErrorsIntercepted;
        /// <summary>
        /// Set when DoWork catches an exception or when the unit of work reports a FatalError. As
        /// with the warning flag, no code here clears it.
        /// </summary>
        private bool _fatalErrorIntercepted;

        public bool IsDownloaded
        {
            get 
            { 
                return _downloaded; 
            }

            set
            {
                ChangeProperty(ref _downloaded, value);
            }
        }

        /// <summary>
        /// Inverse view of the same _downloaded field as IsDownloaded. Setting IsNotDownloaded to
        /// true stores false, so writing either property changes what both of them return.
        /// </summary>
        public bool IsNotDownloaded
        {
            get
            {
                return !_downloaded;
            }

            set
            {
                ChangeProperty(ref _downloaded, !value);
            }
        }

        private string _exportSentence;
        public string ExportSentence 
        {
            get 
            { 
                return _exportSentence;
            }

            set 
            {
                ChangeProperty(ref _exportSentence, value);
            }
        }

        private string _exportSentenceDetails;
        public string ExportSentenceDetails
        {
            get
            {
                return _exportSentenceDetails;
            }

            set
            {
                ChangeProperty(ref _exportSentenceDetails, value);
            }
        }

        private string _exportSentenceDetailsSecondPart;
        public string ExportSentenceDetailSecondPart
        {
            get
            {
                return _exportSentenceDetailsSecondPart;
            }

            set
            {
                ChangeProperty(ref _exportSentenceDetailsSecondPart, value);
            }
        }

        private string _exportSentenceDetailsHyperLinkText;
        public string ExportSentenceDetailsHyperLinkText
        {
            get
            {
                return _exportSentenceDetailsHyperLinkText;
            }

            set
            {
                ChangeProperty(ref _exportSentenceDetailsHyperLinkText, value);
            }
        }

        private string _exportSentenceDetailsHyperLinkNavigateUri;
        public string ExportSentenceDetailsHyperLinkNavigateUri
        {
            get
            {
                return _exportSentenceDetailsHyperLinkNavigateUri;
            }

            set
            {
                ChangeProperty(ref _exportSentenceDetailsHyperLinkNavigateUri, value);
            }
        }

        public int ExportingTrialPercentage
        {
            get
            {
                return _exportingTrialPercentage;
            }

            set
            {
                ChangeProperty(ref _exportingTrialPercentage, value);
            }
        }

        public string ExportingTrialTextualPercentage
        {
            get
            {
                return _exportingTrialTextualPercentage;
            }

            set
            {
                ChangeProperty(ref _exportingTrialTextualPercentage, value);
            }
        }

        /// <summary>
        /// Holds the result of the default-format export. It is assigned on the worker thread, so
        /// read it only after the worker has completed.
        /// </summary>
        public string FileContent { get; set; }

        /// <summary>
        /// Holds the stream from a PDF export. It is left unchanged by the other formats.
        /// </summary>
        public Stream PdfStream { get; set; }

        /// <summary>
        /// Bytes of the exported SQLite file. It is set to null at the start of a database export
        /// and filled only when every copy step succeeds.
        /// </summary>
        public byte[] GlobalValneviaDbFileContent { get; set; }

        /// <summary>
        /// Returns null until a fatal error has been flagged, then the localized fatal message. A
        /// caller can test it for null to tell success from failure.
        /// </summary>
        public string FatalErrorMessage
        {
            get
            {
                if (!_fatalErrorIntercepted)
                {
                    return null;
                }
                return Properties.ExportResources.Export_Fatal_Error_Message;
            }
        }

        /// <summary>
        /// Returns null unless LogErrors has run, meaning the unit of work finished with a
        /// non-empty Errors list.
        /// </summary>
        public string WarningErrorsMessage
        {
            get
            {
                if (!_warningErrorsIntercepted)
                {
                    return null;
                }
                return Properties.ExportResources.Export_Error_Message;
            }
        }

        public BackgroundWorker ExportingBackgroundWorker { get => _exportingBackgroundWorker; set => _exportingBackgroundWorker = value; }

        public ExecuteExportViewModel()
        {
            _exportingBackgroundWorker = new BackgroundWorker();
        }

        /// <summary>
        /// Turns on progress reporting, which ReportProgress in ExecuteUnitOfWorkProgress needs or
        /// it throws. It then subscribes the DoWork handler and starts the worker with both
        /// arguments packed in one Tuple. RunWorkerAsync throws if the worker is already busy. Each
        /// call adds one more DoWork subscription to the same worker.
        /// </summary>
        public void Export(ExportInfoViewModel exportInfo, List<Session> sessions)
        {
            _exportingBackgroundWorker.WorkerReportsProgress = true;
            _exportingBackgroundWorker.WorkerSupportsCancellation = true;
            _exportingBackgroundWorker.DoWork += _exportingBackgroundWorker_DoWork;
            _exportingBackgroundWorker.RunWorkerAsync(new Tuple<ExportInfoViewModel, List<Session>>(exportInfo, sessions));
        }

        /// <summary>
        /// Runs on a thread-pool thread. It unpacks the tuple built in Export and picks the
        /// exporter from the selected format. Any format other than MIRDB and PDF goes to
        /// ExportDefaultFormat.
        /// </summary>
        private void _exportingBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var tuple = e.Argument as Tuple<ExportInfoViewModel, List<Session>>;
            var exportInfo = tuple.Item1;
            var sessions = tuple.Item2;
            try
            {
                switch (exportInfo.SelectedExportFileFormat)
                {
                    case ExportFileFormats.MIRDB:
                        ExportValneviaDbFormat(exportInfo, sessions);
                        break;
                    case ExportFileFormats.PDF:
                        ExportPdfFormat(exportInfo, sessions);
                        break;
                    default:
                        ExportDefaultFormat(exportInfo, sessions);
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Erreur : {ex.Message}");
                SeltaVel.ValneviaLogger.WriteDebugLog($"Export error: {ex}");
                _fatalErrorIntercepted = true;
            }
        }

        /// <summary>
        /// Rebuilds the export database from scratch and chains the copy steps. Each step runs only
        /// if the one before it returned true. The first failure shows its message and skips every
        /// later step. Progress goes 0, 10, 20 and so on up to 50, then grows per session inside
        /// TryToExportSessions, then 95 and 100. Progress always reaches 100, even after a failure.
        /// </summary>
        private void ExportValneviaDbFormat(ExportInfoViewModel exportInfo, List<Session> sessions)
        {
            GlobalValneviaDbFileContent = null;
            ExecutionProgress(0);
            // The file is removed first so that Migrate below creates a fresh schema and no rows
            // from an earlier export are carried over.
            if (File.Exists(ValneviaFilePaths.ValneviaSpiroExportDatabaseFilePath))
            {
                File.Delete(ValneviaFilePaths.ValneviaSpiroExportDatabaseFilePath);
            }
            ExecutionProgress(10);
            // Disposed at the end of this method, after the pools are cleared and the file has
            // been read.
            using var targetDbContext = new PelnoRia.DbContexts.PelnoRiaDbContext(ValneviaFilePaths.ValneviaSpiroExportDatabaseFilePath);
            // Migrate creates the database file and applies every migration, so the target tables
            // exist before any rows are added.
            targetDbContext.Database.Migrate();
            ExecutionProgress(20);
            var exportCompleted = false;
            // Users go first because TryToExportSettings finds their new ids by username.
            if (TryToExportUsers(targetDbContext, out var usersExportingError))
            {
                ExecutionProgress(30);
                if (TryToExportSettings(targetDbContext, out var settingsExportingMessage))
                {
                    ExecutionProgress(40);
                    // Risk factors, symptoms, worklists and devices must be in the target before
                    // sessions. Sessions reuse devices by serial number, and
                    // TryToSetExternalPatientTables links patients to risk factors, symptoms and
                    // worklists found by description or name.
                    if (TryToExportExternalPatientTables(targetDbContext, sessions, out var externalPatientTablesExportingError))
                    {                        
                        ExecutionProgress(50);
                        if (TryToExportSessions(targetDbContext, sessions, out var sessionExportingError))
                        {
                            ExecutionProgress(95);
                            // Calibrations come last because they are copied for every DeviceInfo
                            // already in the target, including devices added while exporting
                            // sessions.
                            exportCompleted = TryToExportCalibrations(targetDbContext, out var error);
                            if (!exportCompleted)
                            {
                                ValneviaMessageBox.Instance.ShowErrorMessage(error);
                            }
                        }
                        else
                        {
                            ValneviaMessageBox.Instance.ShowErrorMessage(sessionExportingError);
                        }
                    }
                    else
                    {
                        ValneviaMessageBox.Instance.ShowErrorMessage(externalPatientTablesExportingError);
                    }
                }
                else
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(settingsExportingMessage);
                }
            }
            else
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(usersExportingError);
            }
            ExecutionProgress(100);
            // SQLite connection pooling can keep the file open after the context is done. Clearing
            // all pools releases those connections before the file is read as bytes.
            if (targetDbContext.Database.IsSqlite())
            {
                Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            }
            // When a step fails, the partly filled file stays on disk, but
            // GlobalValneviaDbFileContent stays null.
            if (exportCompleted)
            {
                GlobalValneviaDbFileContent = File.ReadAllBytes(ValneviaFilePaths.ValneviaSpiroExportDatabaseFilePath);
            }
        }

        /// <summary>
        /// For each device already in the target, copies every source calibration whose device has
        /// the same serial number, along with its CalibrationTurbine. It returns true once
        /// SaveChanges succeeds. A database exception is not caught here, so it reaches the DoWork
        /// handler and is flagged as fatal rather than passed back through error.
        /// </summary>
        private bool TryToExportCalibrations(PelnoRia.DbContexts.PelnoRiaDbContext targetDbContext, out string error)
        {
            error = null;
            var devicesToExport = targetDbContext.Set<DeviceInfo>().ToList();
            using var sourceDbContext = DrataRaDependencyInjector.Instance.Resolve<IAppContextFactory>().GetAppContext();
            foreach (var importedDevice in devicesToExport)
            {
                // AsNoTracking returns entities that the source context does not track, so they
                // can be added to the target context. The query runs once per device.
                var deviceCalibratonsToCopy = sourceDbContext.Calibrations.Where(c => c.Device.SerialNumber == importedDevice.SerialNumber).Include(c => c.CalibrationTurbine).AsNoTracking().ToList();
                foreach (var calibration in deviceCalibratonsToCopy)
                {
                    // Zeroing the keys lets the target database generate new ones. The calibration
                    // is then tied to the target device row, whose Id was assigned when it was
                    // saved in an earlier step.
                    calibration.Id = 0;
                    calibration.Device = importedDevice;
                    calibration.DeviceId = importedDevice.Id;
                    if (calibration.CalibrationTurbine != null)
                    {
                        // The turbine is saved as a new row. Its CalibrationId is zeroed so EF
                        // takes the value from the parent calibration once that calibration has a
                        // key.
                        calibration.CalibrationTurbine.Id = 0;
                        calibration.CalibrationTurbine.CalibrationId = 0;
                    }
                    targetDbContext.Add(calibration);
                }
            }
            targetDbContext.SaveChanges();
            return true;
        }
        /// <summary>
        /// Copies every risk factor, symptom and worklist not marked Deleted, plus the devices used
        /// by the trials of the given sessions. All of them are saved in one SaveChanges. Deleted
        /// lookup rows are not copied, so patient links to them are later skipped in
        /// TryToSetExternalPatientTables.
        /// </summary>
        private bool TryToExportExternalPatientTables(PelnoRia.DbContexts.PelnoRiaDbContext targetDbContext, List<Session> sessions, out string error)
        {
            error = string.Empty;
            using var sourceDbContext = DrataRaDependencyInjector.Instance.Resolve<IAppContextFactory>().GetAppContext();

            var sourceRisks = sourceDbContext.RiskFactor.AsNoTracking().Where(r => !r.Deleted).ToList();
            var sourceSymptoms = sourceDbContext.Symptom.AsNoTracking().Where(r => !r.Deleted).ToList();
            var sourceWorkLists = sourceDbContext.Worklists.AsNoTracking().Where(w => !w.Deleted).ToList();

            // Keys are zeroed so the target assigns its own. Rows are matched again later by
            // Description or Name, not by Id.
            sourceRisks.ForEach(r => r.Id = 0);
            sourceSymptoms.ForEach(s => s.Id = 0);
            sourceWorkLists.ForEach(w => w.Id = 0);

            targetDbContext.AddRange(sourceRisks);
            targetDbContext.AddRange(sourceSymptoms);
            targetDbContext.AddRange(sourceWorkLists);

            //added device informations -- retrieve the serial numbers of the devices used in the sessions
            var serialNumberToAdd = new List<string>();
            // Builds a list of distinct serial numbers from the passed-in sessions, which must
            // have Trials with Device loaded. For example, trials on devices A, B, A give [A, B].
            // An exception in this loop is outside the try below, so it reaches the DoWork
            // handler.
            foreach (var session in sessions)
            {
                foreach (var serialNumber in session.Trials.Select(t => t.Device.SerialNumber))
                {
                    if (!serialNumberToAdd.Contains(serialNumber))
                    {
                        serialNumberToAdd.Add(serialNumber);
                    }
                }
            }

            var devices = new List<DeviceInfo>();
            // Contains on a list is translated into an IN filter, so only the devices used by
            // these sessions are copied.
            devices = sourceDbContext.Set<DeviceInfo>().Where(d => serialNumberToAdd.Contains(d.SerialNumber)).AsNoTracking().ToList();
            devices.ForEach(d => d.Id = 0);
            targetDbContext.AddRange(devices);
            try
            {
                targetDbContext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                SeltaVel.ValneviaLogger.WriteDebugLog($"Export Risks and Symptoms error: {ex}");
                error = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Copies every user from the local database, not from the app context the other steps use.
        /// Ids are zeroed, so the target assigns new ones, and TryToExportSettings has to remap by
        /// username.
        /// </summary>
        private bool TryToExportUsers(PelnoRia.DbContexts.PelnoRiaDbContext targetDbContext, out string error)
        {
            error = string.Empty;
            using var sourceDbContext = DrataRaDependencyInjector.Instance.Resolve<IAppContextFactory>().GetLocalDbContext();
            var users = sourceDbContext.Users.AsNoTracking().ToList();
            users.ForEach(u => u.Id = 0);
            targetDbContext.AddRange(users);
            try
            {
                targetDbContext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                SeltaVel.ValneviaLogger.WriteDebugLog($"Export Users error: {ex}");
                error = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Copies the global settings from the local database and points each one's UserId at the
        /// matching target user. For example, a setting for source user 7 "admin", where "admin"
        /// got id 1 in the target, ends with UserId 1. If no source or target user matches, UserId
        /// keeps its source value.
        /// </summary>
        private bool TryToExportSettings(PelnoRia.DbContexts.PelnoRiaDbContext targetDbContext, out string error)
        {
            error = string.Empty;
            var recentDbFactory = DrataRaDependencyInjector.Instance.Resolve<IAppContextFactory>();
            using var sourceDbContext = recentDbFactory.GetLocalDbContext();
            var settings = sourceDbContext.GlobalSettings.AsNoTracking().ToList();
            settings.ForEach(s =>
            {
                s.Id = 0;
                // This lookup and the target lookup below each run a query per setting. The target
                // lookup works because TryToExportUsers has already saved the users.
                var sourceUser = sourceDbContext.Users.FirstOrDefault(u => u.Id == s.UserId);
                //update target and source user id
                if (sourceUser != null)
                {
                    var targetUser = targetDbContext.Users.FirstOrDefault(u => u.Username == sourceUser.Username);
                    if (targetUser != null)
                    {
                        s.UserId = targetUser.Id;
                    }
                }
            });
           
            targetDbContext.GlobalSettings.AddRange(settings);
            try
            {
                targetDbContext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                SeltaVel.ValneviaLogger.WriteDebugLog($"Export Settings error: {ex}");
                error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Loads the chosen sessions again from the app context with their full graph of patient,
        /// signatures, details and trials. Each session is saved as a new row, and each related row
        /// is either reused from the target or inserted. A source-to-target patient id map is built
        /// along the way, and the patient's risk factors, symptoms and worklists are linked once
        /// all sessions are saved. Sessions saved before a failure stay in the target, and the
        /// method returns false with the exception message.
        /// </summary>
        private bool TryToExportSessions(PelnoRia.DbContexts.PelnoRiaDbContext targetDbContext, List<Session> sourceSessions, out string error)
        {
            error = string.Empty;
            // Despite its name this is a list of pairs. It holds each source patient id once, with
            // the target id it received.
            var sourcePatientsIdNewPatientIdDictionary = new List<(int sourcePatientId, int newPatientId)>();
            try
            {
                var sessionsToExport = new List<Session>();
                // Only the ids of the passed sessions are used. Their data is read again so that
                // every navigation needed below is loaded.
                var sessionIds = sourceSessions.Select(s => s.Id).ToArray();
                using var sourceDbContext = DrataRaDependencyInjector.Instance.Resolve<IAppContextFactory>().GetAppContext();
                sessionsToExport = sourceDbContext.Sessions
                    .Where(s => sessionIds.Contains(s.Id))
                    .Include(s => s.Patient)
                    .AsNoTracking()
                    .Include(s => s.DoctorSignature)
                    .AsNoTracking()
                    .Include(s => s.TechnicianSignature)
                    .AsNoTracking()
                    .Include(s => (s as SessionSpiro).SpirometryDetails)
                    .AsNoTracking()
                    .Include(s => s.PatientDetails)
                    .AsNoTracking()
                    .Include(s => s.Trials)
                    .ThenInclude(t => t.Device)
                    .AsNoTracking()
                    .Include(s => s.Trials)
                    .ThenInclude(t => t.TrialOrigin)
                    .AsNoTracking()
                    .Include(s => s.Trials)
                    .ThenInclude(t => (t as TrialSpiro).PostStep)
                    .AsNoTracking()
                    .Include(s => s.Trials)
                    .ThenInclude(t => (t as TrialSpiro).BcAgent)
                    .AsNoTracking()
                    .Include(s => s.Trials)
                    .ThenInclude(t => (t as TrialSpiro).DosageMeasureUnit)
                    .AsNoTracking()
                    .Include(s => s.Trials)
                    .ThenInclude(t => (t as TrialSpiro).ConcentrationMeasureUnit)
                    .AsNoTracking()
                    .Include(s => s.Trials)
                    .ThenInclude(t => (t as TrialSpiro).TurbineRfid)
                    .AsNoTracking()
                    .ToList();
                // Sessions share the range 50 to 90 using integer division. For 3 sessions the
                // step is 40 / 3 = 13, giving 63, 76 and 89. For more than 40 sessions the step is
                // 0, so progress stays at 50 until the caller reports 95.
                int counter = 50;
                int increment = sessionsToExport.Count > 0 ? 40 / sessionsToExport.Count : 0;
                foreach (var sessionToExport in sessionsToExport)
                {
                    // Sessions with no patient are skipped. They are not exported and do not
                    // advance progress.
                    if (sessionToExport.Patient != null)
                    {
                        // The source patient id is captured before TrySetPatient can replace the
                        // Patient object or reset its Id.
                        var sourcePatientId = sessionToExport.Patient.Id;
                        sessionToExport.Id = 0;
                        sessionToExport.PatientDetailsId = 0;
                        // PatientDetails is used without a null check. A session with a patient
                        // but no details throws here, which the catch below turns into a false
                        // result.
                        sessionToExport.PatientDetails.Id = 0;
                        if (sessionToExport is SessionSpiro sessionToExportSpiro && sessionToExportSpiro.SpirometryDetails != null)
                        {
                            sessionToExportSpiro.SpirometryDetails.Id = 0;
                        }
                        if (sessionToExport.DoctorSignature != null)
                        {
                            sessionToExport.DoctorSignature.Id = 0;
                        }
                        if (sessionToExport.TechnicianSignature != null)
                        {
                            sessionToExport.TechnicianSignature.Id = 0;
                        }

                        // TrySetPatient reuses a target patient with the same Code or marks this
                        // one for insertion, so several sessions of one patient end up under a
                        // single target patient.
                        if (!TrySetPatient(sessionToExport, targetDbContext, out var patientSettingError))
                        {
                            error = patientSettingError;
                            return false;
                        }

                        // For each trial, lookup rows are reused when the target already has a
                        // match and inserted as new rows otherwise. Matches are by device serial
                        // number, trial origin type plus import time, or the description of the
                        // post step, BcAgent or measure units. TurbineRfid has no lookup and is
                        // always inserted.
                        sessionToExport.Trials.ForEach(trial =>
                        {
                            trial.Id = 0;
                            trial.SessionId = 0;
                            // This finds devices saved by TryToExportExternalPatientTables or by
                            // earlier sessions in this loop. A device not found is inserted with
                            // the session.
                            var existingDevice = targetDbContext.Set<DeviceInfo>().FirstOrDefault(d => d.SerialNumber == trial.Device.SerialNumber);
                            if (existingDevice != null)
                            {
                                trial.Device = existingDevice;
                                trial.DeviceId = existingDevice.Id;
                            }
                            else
                            {
                                trial.DeviceId = 0;
                                trial.Device.Id = 0;
                            }

                            if (trial.TrialOrigin != null)
                            {
                                var existingTrialOrigin = targetDbContext.Set<TrialOrigin>().FirstOrDefault(to => to.OriginType == trial.TrialOrigin.OriginType && to.ImportDateAndTime == trial.TrialOrigin.ImportDateAndTime);
                                if (existingTrialOrigin != null)
                                {
                                    trial.TrialOrigin = existingTrialOrigin;
                                }
                                else
                                {
                                    trial.TrialOrigin.Id = 0;
                                }
                            }
                            if (trial is TrialSpiro trialSpiro)
                            {
                                if (trialSpiro.TurbineRfid != null)
                                {
                                    trialSpiro.TurbineRfid.Id = 0;
                                }
                                if (trialSpiro.PostStep != null)
                                {
                                    var existingPostStep = targetDbContext.PostSteps.FirstOrDefault(p => p.Description == trialSpiro.PostStep.Description);
                                    if (existingPostStep != null)
                                    {
                                        trialSpiro.PostStep = existingPostStep;
                                        trialSpiro.PostStepId = existingPostStep.Id;
                                    }
                                    else
                                    {
                                        trialSpiro.PostStep.Id = 0;
                                        trialSpiro.PostStepId = 0;
                                    }
                                }
                                if (trialSpiro.BcAgent != null)
                                {
                                    var existingBcAgent = targetDbContext.BcAgents.FirstOrDefault(bcAgent => bcAgent.Description == trialSpiro.BcAgent.Description);
                                    if (existingBcAgent != null)
                                    {
                                        trialSpiro.BcAgent = existingBcAgent;
                                    }
                                    else
                                    {
                                        trialSpiro.BcAgent.Id = 0;
                                    }
                                }
                                if (trialSpiro.DosageMeasureUnit != null)
                                {
                                    // Dosage and concentration units are both matched in
                                    // MeasureUnits, so a unit with the same description is shared
                                    // by both roles.
                                    var existingDosageMeasureUnit = targetDbContext.MeasureUnits.FirstOrDefault(p => p.Description == trialSpiro.DosageMeasureUnit.Description);
                                    if (existingDosageMeasureUnit != null)
                                    {
                                        trialSpiro.DosageMeasureUnit = existingDosageMeasureUnit;
                                    }
                                    else
                                    {
                                        trialSpiro.DosageMeasureUnit.Id = 0;
                                    }
                                }
                                if (trialSpiro.ConcentrationMeasureUnit != null)
                                {
                                    var existingConcentrationMeasureUnit = targetDbContext.MeasureUnits.FirstOrDefault(p => p.Description == trialSpiro.ConcentrationMeasureUnit.Description);
                                    if (existingConcentrationMeasureUnit != null)
                                    {
                                        trialSpiro.ConcentrationMeasureUnit = existingConcentrationMeasureUnit;
                                    }
                                    else
                                    {
                                        trialSpiro.ConcentrationMeasureUnit.Id = 0;
                                    }
                                }
                            }

                        }
                        );
                        targetDbContext.Add(sessionToExport);
                        // Saving each session on its own means that rows inserted here, such as
                        // the patient, devices, origins, post steps and units, are in the database
                        // when the next session runs its lookups. After the save, Patient.Id holds
                        // the target key.
                        targetDbContext.SaveChanges();
                        // Only the first session of each source patient adds a pair. For example,
                        // two sessions of source patient 12 add the single pair (12, new id).
                        if (sourcePatientsIdNewPatientIdDictionary.All(r => r.sourcePatientId != sourcePatientId))
                        {
                            sourcePatientsIdNewPatientIdDictionary.Add((sourcePatientId, sessionToExport.Patient.Id));
                        }
                        counter += increment;
                        ExecutionProgress(counter);
                    }
                }
                // Links are made after all sessions are saved, once per source patient, using the
                // target ids collected above.
                foreach (var sourcePatientIdNewPatientId in sourcePatientsIdNewPatientIdDictionary)
                {
                    TryToSetExternalPatientTables(sourcePatientIdNewPatientId.sourcePatientId, sourcePatientIdNewPatientId.newPatientId, targetDbContext);
                }
                return true;
            }
            catch (Exception ex)
            {
                SeltaVel.ValneviaLogger.WriteDebugLog(ex.Message);
                error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Recreates a source patient's non-deleted risk factor, symptom and worklist links on the
        /// target patient. The linked rows are found in the target by description or name. A link
        /// whose row has no match in the target, such as one that was deleted and so not exported,
        /// is dropped. All new links are saved together at the end.
        /// </summary>
        private void TryToSetExternalPatientTables(int sourcePatientId, int destPatientId, PelnoRia.DbContexts.PelnoRiaDbContext targetDbContext) 
        {
            using (var sourceDbContext = DrataRaDependencyInjector.Instance.Resolve<IAppContextFactory>().GetAppContext())
            {
                //check if the association is already present, because a patient can own more than a session with ther external tables                
                foreach (var sourcePatientRiskFactor in sourceDbContext.PatientRiskFactor.Where(pr => pr.PatientId == sourcePatientId && !pr.Deleted).Include(pr => pr.RiskFactor).AsNoTracking().ToList())
                {
                    var newRiskFactor = targetDbContext.RiskFactor.FirstOrDefault(r => r.Description == sourcePatientRiskFactor.RiskFactor.Description);
                    if (newRiskFactor != null)
                    {
                        // The check reads the database, so links saved by an earlier call are
                        // seen. That happens when two source patients share a Code and so map to
                        // the same target patient.
                        var patientRiskFactorExists = targetDbContext.PatientRiskFactor.Any(pr => pr.PatientId == destPatientId && pr.RiskFactorId == newRiskFactor.Id);
                        if (!patientRiskFactorExists)
                        {
                            PatientRiskFactor patientRiskFactor = new PatientRiskFactor
                            {
                                RiskFactorId = newRiskFactor.Id,
                                PatientId = destPatientId
                            };
                            targetDbContext.Add(patientRiskFactor);
                        }
                    }
                }
                //check if the association is already present, because a patient can own more than a session with ther external tables
                foreach (var sourcePatientSymptom in sourceDbContext.PatientSymptom.Where(pr => pr.PatientId == sourcePatientId && !pr.Deleted).Include(pr => pr.Symptom).AsNoTracking().ToList())
                {
                    var newSymptom = targetDbContext.Symptom.FirstOrDefault(r => r.Description == sourcePatientSymptom.Symptom.Description);
                    if (newSymptom != null)
                    {
                        var patientSymptomExists = targetDbContext.PatientSymptom.Any(pr => pr.PatientId == destPatientId && pr.SymptomId == newSymptom.Id);
                        if (!patientSymptomExists)
                        {
                            PatientSymptom patientSymptom = new PatientSymptom
                            {
                                SymptomId = newSymptom.Id,
                                PatientId = destPatientId
                            };
                            targetDbContext.Add(patientSymptom);
                        }
                    }
                }
                //Worklist

                //check if the association is already present, because a patient can own more than a session with ther external tables
                foreach (var patientWorkList in sourceDbContext.Set<WorklistPatients>().Where(wp => wp.Patient.Id == sourcePatientId && !wp.Deleted).Include(wp => wp.Worklist).AsNoTracking().ToList())
                {
                    var newWorkList = targetDbContext.Worklists.FirstOrDefault(w => w.Name == patientWorkList.Worklist.Name);
                    if (newWorkList != null)
                    {
                        // Worklist links are checked and built through navigation properties. The
                        // target patient entity is loaded so that the new WorklistPatients row can
                        // reference it.
                        var workListAndPatientAssociationExists = targetDbContext.Set<WorklistPatients>().Any(wp => wp.Patient.Id == destPatientId && wp.Worklist.Id == newWorkList.Id);
                        if (!workListAndPatientAssociationExists)
                        {
                            var newPatient = targetDbContext.Patients.FirstOrDefault(p => p.Id == destPatientId);
                            WorklistPatients worklistPatient = new WorklistPatients
                            {
                                Worklist = newWorkList,
                                Patient = newPatient
                            };
                            targetDbContext.Add(worklistPatient);
                        }
                    }
                }
                targetDbContext.SaveChanges();
            }
        }
        /// <summary>
        /// Matches the session's patient to a target patient by Code. For example, if code P001 was
        /// saved with an earlier session, the session is pointed at that row and its id. Otherwise
        /// the patient's keys are zeroed so it is inserted with the session. It returns true on
        /// both paths.
        /// </summary>
        private bool TrySetPatient(Session sessionToExport, PelnoRia.DbContexts.PelnoRiaDbContext targetDbContext, out string error)
        {
            error = string.Empty;
            var existingPatient = targetDbContext.Patients.FirstOrDefault(p => p.Code == sessionToExport.Patient.Code);
            if (existingPatient != null)
            {
                sessionToExport.Patient = existingPatient;
                sessionToExport.PatientId = existingPatient.Id;
            }
            else
            {
                sessionToExport.PatientId = 0;
                sessionToExport.Patient.Id = 0;
            }
            return true;
        }

        /// <summary>
        /// The unit of work's events are attached before GetPdfStream runs, so its progress and end
        /// reports reach this view model while the stream is being built.
        /// </summary>
        private void ExportPdfFormat(ExportInfoViewModel exportInfo, List<Session> sessions)
        {
            var executeUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ExecuteExportUnitOfWork>();
            AttachExportEvents(executeUnitOfWork);
            PdfStream = executeUnitOfWork.GetPdfStream(exportInfo, sessions);
        }

        /// <summary>
        /// Same flow as the PDF path, but the unit of work's Export result is stored as text in
        /// FileContent.
        /// </summary>
        private void ExportDefaultFormat(ExportInfoViewModel exportInfo, List<Session> sessions)
        {
            var executeUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ExecuteExportUnitOfWork>();
            AttachExportEvents(executeUnitOfWork);
            FileContent = executeUnitOfWork.Export(exportInfo, sessions);
        }

        private void AttachExportEvents(ExecuteExportUnitOfWork executeUnitOfWork)
        {
            executeUnitOfWork.Progress += ExecuteUnitOfWorkProgress;
            executeUnitOfWork.ExportingEnd += ExecuteUnitOfWorkExportingEnd;
        }

        /// <summary>
        /// Handles the unit of work's final report. A fatal error is logged and flagged, a
        /// non-empty Errors list becomes a warning report and sets the warning flag, and timing
        /// phases are written to the debug log.
        /// </summary>
        private void ExecuteUnitOfWorkExportingEnd(object sender, ExportProcessEndEventArgs e)
        {
            if (e.FatalError != null)
            {
                SeltaVel.ValneviaLogger.WriteErrorLog(e.FatalError);
                _fatalErrorIntercepted = true;
            }
            if (e.Errors != null && e.Errors.Count > 0)
            {
                LogErrors(e);
            }
            if (e.ExportingPhases != null)
            {
                Tune(e);
            }
        }

        /// <summary>
        /// Writes an overall min, max, average and total line, then the same figures for each named
        /// phase. An empty phase list writes nothing. The time is read once, so the START and END
        /// lines show the same time.
        /// </summary>
        private static void Tune(ExportProcessEndEventArgs e)
        {
            if (e.ExportingPhases.Count > 0)
            {
                var currentTime = DateTime.Now;
                SeltaVel.ValneviaLogger.WriteDebugLog("");
                SeltaVel.ValneviaLogger.WriteDebugLog("START EXPORTING TUNING: " + currentTime.ToShortDateString() + " " + currentTime.ToShortTimeString());
                SeltaVel.ValneviaLogger.WriteDebugLog("-----------------------------------------------");
                SeltaVel.ValneviaLogger.WriteDebugLog("General Tuning");
                SeltaVel.ValneviaLogger.WriteDebugLog($"Min timestamp: {e.ExportingPhases.Min} ms");
                SeltaVel.ValneviaLogger.WriteDebugLog($"Max timestamp: {e.ExportingPhases.Max} ms");
                SeltaVel.ValneviaLogger.WriteDebugLog($"Timestamp Average: {e.ExportingPhases.Average} ms");
                SeltaVel.ValneviaLogger.WriteDebugLog($"Total timestamp: {e.ExportingPhases.Total} ms");
                SeltaVel.ValneviaLogger.WriteDebugLog("-----------------------------------------------");
                e.ExportingPhases.ForEach(phase =>
                {
                    SeltaVel.ValneviaLogger.WriteDebugLog("-----------------------------------------------");
                    SeltaVel.ValneviaLogger.WriteDebugLog("Exporting: " + phase.Name);
                    SeltaVel.ValneviaLogger.WriteDebugLog($"Min timestamp: {phase.Min} ms");
                    SeltaVel.ValneviaLogger.WriteDebugLog($"Max timestamp: {phase.Max} ms");
                    SeltaVel.ValneviaLogger.WriteDebugLog($"Timestamp Average: {phase.Average} ms");
                    SeltaVel.ValneviaLogger.WriteDebugLog($"Total timestamp: {phase.Total} ms");
                    SeltaVel.ValneviaLogger.WriteDebugLog("-----------------------------------------------");
                });
                SeltaVel.ValneviaLogger.WriteDebugLog("END EXPORTING TUNING: " + currentTime.ToShortDateString() + " " + currentTime.ToShortTimeString());
                SeltaVel.ValneviaLogger.WriteDebugLog("");
            }
        }

        /// <summary>
        /// Writes the type, message, parameter name and stack trace of each collected error between
        /// START and END markers. It sets _warningErrorsIntercepted only after all of them are
        /// logged.
        /// </summary>
        private void LogErrors(ExportProcessEndEventArgs e)
        {
            var currentTime = DateTime.Now;
            SeltaVel.ValneviaLogger.WriteDebugLog("");
            SeltaVel.ValneviaLogger.WriteDebugLog("START EXPORTING WARNINGS REPORT: " + currentTime.ToShortDateString() + " " + currentTime.ToShortTimeString());
            e.Errors.ForEach(meEx => 
            { 
                SeltaVel.ValneviaLogger.WriteDebugLog("-----------------------------------------------");
                SeltaVel.ValneviaLogger.WriteDebugLog("Warnig base exception: " + meEx.GetType().FullName);
                SeltaVel.ValneviaLogger.WriteDebugLog("Message: " + meEx.Message);
                SeltaVel.ValneviaLogger.WriteDebugLog("ParamName: " + meEx.ParamName);
                SeltaVel.ValneviaLogger.WriteDebugLog("StackTrace: " + meEx.StackTrace);
                SeltaVel.ValneviaLogger.WriteDebugLog("-----------------------------------------------");
            });
            SeltaVel.ValneviaLogger.WriteDebugLog("END EXPORTING WARNINGS REPORT: " + currentTime.ToShortDateString() + " " + currentTime.ToShortTimeString());
            SeltaVel.ValneviaLogger.WriteDebugLog("");
            _warningErrorsIntercepted = true;
        }

        /// <summary>
        /// Shared sink for progress from both the unit of work and the database steps. It updates
        /// the numeric and text properties, for example 40 and "40%", and forwards the value to the
        /// worker's ReportProgress.
        /// </summary>
        private void ExecuteUnitOfWorkProgress(object sender, ExportEventArgs e)
        {
            ExportingTrialPercentage = e.ProgressValue;
            ExportingTrialTextualPercentage = string.Format($"{e.ProgressValue}%");
            _exportingBackgroundWorker.ReportProgress(e.ProgressValue);
        }
        /// <summary>
        /// Wraps a plain percentage in an ExportEventArgs so the database steps report through the
        /// same path as the unit of work, with a null sender.
        /// </summary>
        private void ExecutionProgress(int percentageValue)
        {
            ExecuteUnitOfWorkProgress(null, new(percentageValue));
        }
    }
}
