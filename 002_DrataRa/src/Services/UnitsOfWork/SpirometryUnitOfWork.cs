/*
 * Loads, builds and saves spirometry sessions and their trials through the context the base unit
 * of work holds. GetLastOrNewSpirometryViewModel picks a recent session or builds a new one,
 * reloads it and its related entities, and passes it to a view model resolved from the injector.
 * RecalculateSessionInterpretation works out an interpretation configuration from settings and the
 * first undeleted trial's device. It then chooses which best trials are forced or reset,
 * recomputes, optionally saves, and expands the compressed best-value lists. The
 * SaveEntityInternal override resolves devices and bronchodilator lookup entities for new trials
 * before the base save runs.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using SyviVia.Enums;
using SyviVia.Interfaces;
using SyviVia.Interfaces.Repositories;
using SyviVia.Model;
using BradeRio;
using VeldaTia;
using VeldaTia.Spirometry;
using System.Linq.Expressions;
using DrataRa.Helper.Utilities;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.ViewModels;

namespace DrataRa.Services.UnitsOfWork
{
    public class SpirometryUnitOfWork : BaseDesertUnitOfWork, ISpirometryUnitOfWork
    {
        /// <summary>
        /// The context comes from the injector's RealTimeDbContext, not from a constructor
        /// argument, so only the log repository is supplied by the caller.
        /// </summary>
        public SpirometryUnitOfWork(ILogEntryRepository logEntryRepository) : base(DrataRaDependencyInjector.Instance.RealTimeDbContext, logEntryRepository)
        {
            ShouldClearChangeTrackerWhenDisposed = true;
            ShouldInvokeDbContextEventWhenDisposed = false;
        }

        /// <summary>
        /// Candidate sessions are the patient's non-deleted sessions that either have an undeleted
        /// trial of the given type or started less than 3 hours ago. Of these, the latest by
        /// DateAndTime is taken. Example: a session at 08:00 with an FVC trial, now 14:00, type
        /// FVC: it is chosen by the first rule, but it is 6 hours old, so with createIfNotAvailable
        /// it is dropped and a new session is built. Without that flag it is reused.
        /// </summary>
        public async Task<SpirometryViewModel> GetLastOrNewSpirometryViewModel(int patientId, TrialTypeCode trialType, bool createNewSession, bool createIfNotAvailable)
        {
            SessionSpiro? todaySession = null;
            if (!createNewSession)
            {
                #region Getting last session based on patientId and AND (theSessionHasAtLeastOneNonDeletedTrialWhichTheTrialTypeIsGivenTrialType OR (itIsLess3hBeforeCurrentDateTime))
                var sessions = await Set<SessionSpiro>().Where(s => s.PatientId == patientId && !s.Deleted).Include(s => s.Patient).Include(s => s.PatientDetails).Include(s => s.Trials).ToListAsync();
                todaySession = sessions.Where(s => s.GetUndeletedTrials().Any(t => t.TrialType == trialType) ||
                    (DateTime.Now > s.DateAndTime && (DateTime.Now - s.DateAndTime).TotalHours < 3))
                    .MaxBy(s => s.DateAndTime);
                // At exactly 3 hours the session is neither in the window of the first filter nor
                // discarded here.
                if (todaySession != null)
                    if (DateTime.Now <= todaySession.DateAndTime || (DateTime.Now - todaySession.DateAndTime).TotalHours > 3)
                        if (createIfNotAvailable)
                            todaySession = null;
                #endregion
            }
            // Reached when a new session is requested, when no candidate exists, or when the
            // candidate was discarded. The new session takes a PatientDetails snapshot of the
            // patient loaded by id.
            if (todaySession == null)
            {
                Patient patient = await GetById<Patient>(patientId);
                todaySession = new SessionSpiro(patient, DateTime.Now)
                {
                    PatientDetails = new PatientDetails(patient)
                };
            }

            await ReloadSessionAndDependenciesAsync(todaySession);
            return await ConvertToViewModel(todaySession, trialType);
        }

        /// <summary>
        /// The view model is resolved from the injector rather than constructed, and it must be
        /// initialized with the session and trial type before it is returned.
        /// </summary>
        private static async Task<SpirometryViewModel> ConvertToViewModel(SessionSpiro session, TrialTypeCode trialType)
        {
            SpirometryViewModel viewModel = DrataRaDependencyInjector.Instance.Resolve<SpirometryViewModel>();
            await viewModel.Initialize(session, trialType);

            return viewModel;

        }

        /// <summary>
        /// SingleAsync throws when no session has this id.
        /// </summary>
        public async Task<SpirometryViewModel> ConvertToViewModel(int sessionId, TrialTypeCode trialType)
        {
            SessionSpiro session = await Set<SessionSpiro>().SingleAsync(s => s.Id == sessionId);
            await ReloadSessionAndDependenciesAsync(session);

            return await ConvertToViewModel(session, trialType);
        }

        /// <summary>
        /// Marks the session, its spirometry details, its patient and each trial as Unchanged in
        /// the context, then reloads each from the database. Any in-memory edits are overwritten by
        /// the stored values.
        /// </summary>
        private async Task ReloadSessionAndDependenciesAsync(SessionSpiro session)
        {
            dbContext.Entry(session).State = EntityState.Unchanged;
            await dbContext.Entry(session).ReloadAsync();
            dbContext.Entry(session.SpirometryDetails).State = EntityState.Unchanged;
            await dbContext.Entry(session.SpirometryDetails).ReloadAsync();


            ((SpirometryDetails)session.SpirometryDetails).BestAndPredictedValues = null;
            dbContext.Entry(session.Patient).State = EntityState.Unchanged;
            await dbContext.Entry(session.Patient).ReloadAsync();

            foreach (var trial in session.Trials)
                dbContext.Entry(trial).State = EntityState.Unchanged;
            foreach (var trial in session.Trials)
                await dbContext.Entry(trial).ReloadAsync();
        }

        /// <summary>
        /// Loads the trial by the view model's id, maps the view model's values onto it, and stamps
        /// the current user as last editor. On a successful save, the saved entity id is written
        /// back into the view model.
        /// </summary>
        public async Task<bool> UpdateTrial(TrialColumnViewModel viewModel)
        {
            TrialSpiro trial = await base.GetById<TrialSpiro>(viewModel.Id);
            trial = MapperUtility.Map(viewModel, trial);
            trial.LastEditorId = CurrentUserId;

            SaveActionResult saveResult = await base.SaveEntity(trial);
            if (saveResult.IsSuccessful)
                viewModel.Id = saveResult.EntityId;

            return saveResult.IsSuccessful;
        }

        /// <summary>
        /// The ATS standard is taken from the device of the first undeleted trial. When there is no
        /// trial or no device, null is passed to SettingService. The actual recalculation is
        /// synchronous.
        /// </summary>
        public async Task<Session> RecalculateSessionInterpretation(int sessionId, bool overrideSessionPredicted, int? forcedBestTrialId = default, bool resetBestOrder = false, bool saveIntoDatabase = true, bool fillSessionInfoFromPatient = false, TrialTypeCode trialTypeToReset = TrialTypeCode.NOT_DEFINE, bool shouldTakeHeightFromPatientDetails = true)
        {
            SessionSpiro sessionSpiro = await GetById<SessionSpiro>(sessionId);
            AtsStandard atsStandard = SettingService.GetAtsStandardToUse(sessionSpiro.GetUndeletedTrials<TrialSpiro>().FirstOrDefault()?.Device?.AtsStandardSupported);
            VeldaTiaConfiguration interpretationConfiguration = DeviceAndInterpretationUtility.GetInterpretationConfiguration(overrideSessionPredicted, atsStandard,shouldTakeHeightFromPatientDetails);
            return RecalculateSessionInterpretation(sessionSpiro, interpretationConfiguration, forcedBestTrialId, resetBestOrder, saveIntoDatabase, fillSessionInfoFromPatient, trialTypeToReset);
        }
        
        private Session RecalculateSessionInterpretation(SessionSpiro sessionSpiro, VeldaTiaConfiguration interpretationConfiguration, 
            int? forcedBestTrialId, bool resetBestOrder, bool saveAfter, bool fillSessionInfoFromPatient, TrialTypeCode trialTypeToReset)
        {
            // An id that matches no trial gives null, so the call proceeds as if no trial were
            // forced.
            TrialSpiro? forcedBestTrial = forcedBestTrialId.HasValue ? (TrialSpiro)sessionSpiro.Trials.SingleOrDefault(t => t.Id == forcedBestTrialId.Value) : null;
            // When the session is pre for FVC, VC or MVV, the post-bronchodilator interpretation
            // is set to NotAvailable before recalculating.
            if (sessionSpiro.IsPre(TrialTypeCode.FVC) || sessionSpiro.IsPre(TrialTypeCode.VC) || sessionSpiro.IsPre(TrialTypeCode.MVV))
                sessionSpiro.SpirometryDetails.InterpretationPostBd = Interpretation.NotAvailable;

            ForcedBestTrialConfiguration forcedBestTrialConfiguration;
            if (forcedBestTrial == null)
            {
                // A VC reset also carries the best FVC pre and post trials as dependents, but only
                // those whose BestOrder is -1. Other resets carry just the trial type.
                if (resetBestOrder == true)
                {
                    if (trialTypeToReset == TrialTypeCode.VC)
                    {
                        TrialSpiro? bestPre = sessionSpiro.GetBestTrial(TrialTypeCode.FVC, PrePostTrialCode.Pre);
                        TrialSpiro? bestPreFlc = sessionSpiro.GetBestTrial(TrialTypeCode.FVC, PrePostTrialCode.Post);
                        bestPre = (bestPre?.BestOrder == -1 ? bestPre : null);
                        bestPreFlc = (bestPreFlc?.BestOrder == -1 ? bestPreFlc : null);
                        forcedBestTrialConfiguration = new ForcedBestTrialConfiguration(trialTypeToReset, TrialTypeCode.FVC, bestPre, bestPreFlc);
                    }
                    else
                    {
                        forcedBestTrialConfiguration = new ForcedBestTrialConfiguration(trialTypeToReset);
                    }
                }
                else
                {
                    forcedBestTrialConfiguration = new ForcedBestTrialConfiguration(false);
                }
            }
            else
            {
                // The forced trial is re-enabled. A forced VC trial is paired with the best FVC
                // trial of the same pre/post phase when that trial's BestOrder is -1.
                forcedBestTrial!.Disabled = false;
                if (forcedBestTrial.TrialType == TrialTypeCode.VC)
                {
                    TrialSpiro? bestPre = sessionSpiro.GetBestTrial(TrialTypeCode.FVC, forcedBestTrial.PrePostTrial);
                    bestPre = (bestPre?.BestOrder == -1 ? bestPre : null);
                    forcedBestTrialConfiguration = new ForcedBestTrialConfiguration(forcedBestTrial as TrialSpiro, TrialTypeCode.FVC, prePostTrialCode: forcedBestTrial.PrePostTrial, dependentForcedTrial: bestPre);
                }
                else
                {
                    forcedBestTrialConfiguration = new ForcedBestTrialConfiguration(forcedBestTrial as TrialSpiro);
                }
            }
            sessionSpiro.CalculateSessionInterpretation(true, interpretationConfiguration, forcedBestTrialConfiguration);
            // The compressed getters are read and their values discarded, so any work they do
            // happens here, before saving.
            _ = sessionSpiro.SpirometryDetails.BestAndPredictedValuesCompressed;
            _ = sessionSpiro.SpirometryDetails.BestPostValuesCompressed;
            if (fillSessionInfoFromPatient)
                sessionSpiro.FillSessionInfoFromPatient();
            // Every trial's compressed parameters are read, and every trial plus the session are
            // marked for update before the single SaveDbContext call.
            if (saveAfter)
            {
                foreach (var trial in sessionSpiro.Trials)
                {
                    _ = trial.ParametersCompressed;
                    dbContext.Update(trial);
                }
                dbContext.Update(sessionSpiro);
                SaveDbContext();
                
            }

            // Whether or not the session was saved, the returned session carries both best-value
            // lists expanded from their compressed forms and cast to ParameterSpiro.
            sessionSpiro.SpirometryDetails.BestAndPredictedValues = BradeRio.Utils.DecompressParameters(sessionSpiro.SpirometryDetails.BestAndPredictedValuesCompressed, trialTypeToReset).ConvertAll(p => (ParameterSpiro)p);
            sessionSpiro.SpirometryDetails.BestPostValues = BradeRio.Utils.DecompressParameters(sessionSpiro.SpirometryDetails.BestPostValuesCompressed, trialTypeToReset).ConvertAll(p => (ParameterSpiro)p);

            return sessionSpiro;
        }

        /// <summary>
        /// Tracked query: the returned sessions stay attached to this unit of work's context.
        /// </summary>
        public List<SessionSpiro> GetSpiroSessionsByPatientId(int id)
        {
            return Set<SessionSpiro>().Where(s => s.Patient.Id == id).ToList();
        }

        /// <summary>
        /// Untracked, fully included graph. The casts in ThenInclude reach properties that exist
        /// only on TrialSpiro. Returns null when no session has the id.
        /// </summary>
        public SessionSpiro? GetCompleteSessionSpiroById(int id)
        {
            return dbContext.SessionsSpiro.AsNoTracking().Include(s => s.SpirometryDetails).Include(s => s.PatientDetails).
                Include(s => s.Patient).ThenInclude(p => p.Worklists).ThenInclude(wl => wl.Worklist).
                Include(s => s.Trials).ThenInclude(t => t.Device).
                Include(s => s.Trials).ThenInclude(t => ((TrialSpiro)t).ConcentrationMeasureUnit).
                Include(s => s.Trials).ThenInclude(t => ((TrialSpiro)t).DosageMeasureUnit).
                Include(s => s.Trials).ThenInclude(t => ((TrialSpiro)t).BcAgent).
                FirstOrDefault(s => s.Id == id);
        }


        /// <summary>
        /// Applies only to SessionSpiro. New trials (Id 0) get a resolved device. New BRCH trials
        /// with a positive BcAgent or measure-unit id get those references replaced by instances
        /// found in the context. All other entities go straight to the base save.
        /// </summary>
        protected override SaveActionResult SaveEntityInternal<T>(T entity, bool writeLog, LogAction? action)
        {
            if (entity is SessionSpiro session)
            {
                foreach (TrialSpiro trial in session.Trials.Cast<TrialSpiro>().Where(t => t.Id == 0))
                {
                    trial.Device = GetDeviceForTrial(session, trial);
                }
                foreach (TrialSpiro trial in session.Trials.Cast<TrialSpiro>().Where(t => t.Id == 0 && t.PrePostTrial == PrePostTrialCode.BRCH).AsEnumerable())
                {
                    if (trial.BcAgent?.Id > 0)
                        trial.BcAgent = dbContext.BcAgents.Find(trial.BcAgent.Id);
                    if (trial.DosageMeasureUnit?.Id > 0)
                        trial.DosageMeasureUnit = dbContext.MeasureUnits.Find(trial.DosageMeasureUnit.Id);
                    if (trial.ConcentrationMeasureUnit?.Id > 0)
                        trial.ConcentrationMeasureUnit = dbContext.MeasureUnits.Find(trial.ConcentrationMeasureUnit.Id);
                }
            }
            return base.SaveEntityInternal(entity, writeLog, action);

        }
        /// <summary>
        /// Reuses the Device of an already saved trial in the same session with matching type,
        /// serial number and firmware version. Otherwise it falls back to the base GetDevice.
        /// </summary>
        private DeviceInfo? GetDeviceForTrial(SessionSpiro session, TrialSpiro trial)
        {
            DeviceInfo? trialDevice = trial.Device;
            DeviceInfo? deviceFound = session.SpiroTrials.FirstOrDefault(t => t.Id > 0 && t.Device.TypeId == trialDevice.TypeId && t.Device.SerialNumber == trialDevice.SerialNumber && t.Device.FirmwareVersion == trialDevice.FirmwareVersion)?.Device;
            return deviceFound ?? GetDevice(trialDevice);
        }

        public async Task<PostStep?> GetBronchodilatorAsync(int postStepId)
        {
            return await GetById<PostStep>(postStepId);
        }
    }
}
