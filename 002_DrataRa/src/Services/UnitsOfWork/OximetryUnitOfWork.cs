/*
 * Reads and writes oximetry sessions and their trials through Entity Framework Core. Read methods
 * filter by patient or id and eager-load trials and their child data, returning either tracked
 * entities or detached copies. Each write method looks the row up by key with FindAsync and
 * returns 0 or null when it is absent. Otherwise it marks the entity updated, calls
 * SaveChangesAsync and returns the changed row count. Saving notes or conditions also copies the
 * stored text onto SelectedPatientUtility.CurrentSelectedSession, so that session must be set
 * before those calls.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BradeRio;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.UnitsOfWork;
using SyviVia;
using SyviVia.Interfaces.Repositories;
using SyviVia.Model;
using SyviVia.Enums;

namespace DrataRa.Services.UnitsOfWork;

public class OximetryUnitOfWork : BaseDesertUnitOfWork, IOximetryUnitOfWork
{
    /// <summary>
    /// The context comes from the injector's RealTimeDbContext rather than from a parameter, and
    /// both dispose-time flags of the base class are switched off for this unit.
    /// </summary>
    public OximetryUnitOfWork(ILogEntryRepository logEntryRepository) : base(DrataRaDependencyInjector.Instance.RealTimeDbContext, logEntryRepository)
    {
        ShouldClearChangeTrackerWhenDisposed = false;
        ShouldInvokeDbContextEventWhenDisposed = false;
    }

    /// <summary>
    /// Returns the patient's non-deleted oximetry sessions, newest first, with each trial's device,
    /// phases (each with its OxiPhase), artifacts and O2 steps loaded; the casts to TrialOxi let EF
    /// Core include members that exist only on the derived trial type.
    /// </summary>
    public Task<List<SessionOxi>> GetSessions(int patientId)
    {
        return GetUndeleted<SessionOxi>().Where(s => s.PatientId == patientId && s.SessionType == SessionType.Oximetry)
            .Include(s => s.Trials)
            .Where(s => !s.Deleted)
            .Include(s => s.Trials)
                .ThenInclude(t => t.Device)
            .Include(s => s.Trials)
                .ThenInclude(t => ((TrialOxi)t).Phases)
                    .ThenInclude(p => p.OxiPhase)
            .Include(s => s.Trials)
                .ThenInclude(t => ((TrialOxi)t).Artifacts)
            .Include(s => s.Trials)
                .ThenInclude(t => ((TrialOxi)t).O2Steps)
            .OrderByDescending(s => s.DateAndTime)
            .ToListAsync();
    }

    /// <summary>
    /// Unlike GetSessions, this runs synchronously, matches through the Patient navigation and
    /// eager-loads no related data.
    /// </summary>
    public List<SessionOxi> GetOxiSessionsByPatientId(int id)
    {
        return Set<SessionOxi>().Where(s => s.Patient.Id == id && !s.Deleted).ToList();
    }

    public async Task<Session> SessionWithPatientDataUpdated(int sessionId)
    {
        var session = await GetById<SessionOxi>(sessionId);
        session.FillSessionInfoFromPatient();
        return session;
    }

    public async Task<int> SaveNotes(int sessionId, string notes)
    {
        var sessionDb = await Set<SessionOxi>().FindAsync(sessionId);

        if (sessionDb == null)
        {
            return 0;
        }

        sessionDb.MedicalReport = notes ?? string.Empty;

        SelectedPatientUtility.CurrentSelectedSession.MedicalReport = sessionDb.MedicalReport;

        Set<SessionOxi>().Update(sessionDb);

        return await dbContext.SaveChangesAsync();
    }


    public async Task<int> SaveConditions(int sessionId, string conditions)
    {
        var sessionDb = await Set<SessionOxi>().FindAsync(sessionId);

        if (sessionDb == null)
        {
            return 0;
        }
        sessionDb.TestConditions = conditions ?? string.Empty;

        SelectedPatientUtility.CurrentSelectedSession.TestConditions = sessionDb.TestConditions;

        Set<SessionOxi>().Update(sessionDb);
        return await dbContext.SaveChangesAsync();

    }
    /// <summary>
    /// Sets the trial property named by nameProperty through reflection. An unknown name sets
    /// nothing, but the trial is still marked updated and saved. A Value whose type does not fit
    /// the property makes SetValue throw.
    /// </summary>
    public async Task<int> SavePropertyTrial(int trialOxiID, object Value, string nameProperty)
    {
        var trialOxiDb = await Set<TrialOxi>().FindAsync(trialOxiID);

        if (trialOxiDb == null)
        {
            return 0;
        }

        if (trialOxiDb.GetType().GetProperty(nameProperty) != null)
        {
            trialOxiDb.GetType().GetProperty(nameProperty).SetValue(trialOxiDb, Value);
        }

        Set<TrialOxi>().Update(trialOxiDb);

        return await dbContext.SaveChangesAsync();
    }

    public async Task<int> UpdateCurvePoints(int trialOxiID, List<CurvePointOxi> NewCurvePointsOxi)
    {
        int rowsAffected = 0;
        var trialOxiDb = await Set<TrialOxi>().FindAsync(trialOxiID);

        if (trialOxiDb == null)
        {
            return 0;
        }

        // Limpar os bytes atualmente armazenados para não haver dupla codificação
        trialOxiDb.CurvePointsCompressed = Array.Empty<byte>();

        trialOxiDb.CurvePoints = NewCurvePointsOxi.ConvertAll<CurvePoint>(c => (CurvePoint)c);

        // Writes only when assigning CurvePoints has left bytes in CurvePointsCompressed; if they
        // stay empty, nothing is saved and 0 is returned.
        if (trialOxiDb.CurvePointsCompressed.Any())
        {
            // Como o curvepoints é uma custom property, temos que informar ao EF que o objeto mãe da propriedade foi modificado.
            Set<TrialOxi>().Update(trialOxiDb);

            // Atualizar o banco de Dados
            rowsAffected = await dbContext.SaveChangesAsync();
        }
        
        return rowsAffected;
    }

    /// <summary>
    /// Builds a fresh SessionOxi instead of adding the passed one. Scalar fields are copied, the
    /// patient is reloaded from this context by id and snapshotted into PatientDetails, and the
    /// passed trials are attached. session must be a SessionOxi with at least one trial, whose
    /// Device is replaced by what GetDevice returns.
    /// </summary>
    public async Task<SaveActionResult> SaveNewSession(Session session, bool writeLog, LogAction? action)
    {
        var newSession = new SessionOxi();

        var trial = (session as SessionOxi).Trials[0];
        trial.Device = GetDevice(trial.Device);

        newSession.Patient = await Set<Patient>().FindAsync(session.Patient.Id);
        newSession.PatientDetails = new PatientDetails(newSession.Patient);
        newSession.DateAndTime = session.DateAndTime;
        newSession.BarometricPressureMmhg = session.BarometricPressureMmhg;
        newSession.Doctor = session.Doctor;
        newSession.MedicalReport = session.MedicalReport ?? string.Empty;
        newSession.TestConditions = session.TestConditions ?? string.Empty;
        newSession.Technician = session.Technician;

        // Signature ids are filled only when a user is logged in; a missing doctor or technician
        // signature leaves its id null.
        if (UserService.Instance.User != null)
        {
            var userId = UserService.Instance.User.Id;
            var signatureUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISignatureUnitOfWork>();

            var doctorSignature =
                await signatureUnitOfWork.GetCurrentSignatureByUserIdAsync(userId, SignatureTarget.Doctor);

            newSession.DoctorSignatureId = doctorSignature?.Id;

            var technicianSignature =
                await signatureUnitOfWork.GetCurrentSignatureByUserIdAsync(userId, SignatureTarget.Technician);

            newSession.TechnicianSignatureId = technicianSignature?.Id;
        }

        newSession.TechnicianComment = session.TechnicianComment;

        // Copiar os trials do session para o newSession
        newSession.Trials.AddRange(session.Trials);

        var newSessionEntry = await Set<SessionOxi>().AddAsync(newSession);
        var rowsAffected = await dbContext.SaveChangesAsync();

        // The log entry is added only when requested and when at least one row was saved; the
        // result pairs the new generated id with the row count.
        if (writeLog && rowsAffected > 0)
        {
            AddLogEntry(newSessionEntry.Entity, LogSubCategory.UPDATE, action);
        }

        return new SaveActionResult(newSessionEntry.Entity.Id, rowsAffected);
    }

    /// <summary>
    /// Returns a detached session with trials, devices, patient and patient details, or null when
    /// no session has this id; deleted sessions are not filtered out here.
    /// </summary>
    public SessionOxi GetByIdNoTracked(int id)
    {
        var session = Set<SessionOxi>().AsNoTracking()
                                    .Include(s => s.Trials)
                                    .Include(s => s.Trials)
                                        .ThenInclude(t => t.Device)
                                    .Include(s => s.Patient)
                                    .Include(s => s.PatientDetails)
                                    .SingleOrDefault(s => s.Id == id);

        return session;
    }

    /// <summary>
    /// The query runs synchronously and is wrapped in a completed task; the detached trial carries
    /// its session, patient, worklists, artifacts, O2 steps and phases.
    /// </summary>
    public Task<TrialOxi> GetOxiTrialByIdNoTrackAsync(int trialOxiId)
    {
        var trial = dbContext.TrialsOxi.AsNoTracking()
            .Include(s => s.Session)
                .ThenInclude(s => s.Patient)
                    .ThenInclude(p => p.Worklists)
                        .ThenInclude(w => w.Worklist).Include(t => t.Artifacts)
                .Include(t => t.O2Steps)
                .Include(t => t.Phases)
                    .ThenInclude(p => p.OxiPhase)
            .FirstOrDefault(t => t.Id == trialOxiId);

        return Task.FromResult(trial);
    }

    /// <summary>
    /// Replaces the stored artifacts, O2 steps and phases with those of trialOxi, copies its
    /// TrialSubType, then returns a freshly loaded detached copy. It returns null when the trial is
    /// missing, when the save changes no rows, or when any exception occurs; the exception is only
    /// written to the console.
    /// </summary>
    public async Task<TrialOxi> SubstitutePhasesArtifactsAndO2StepsInOxyTrialByIdAsync(TrialOxi trialOxi)
    {
        try
        {
            var trialOxiInDb = await dbContext.TrialsOxi.FindAsync(trialOxi.Id);

            if (trialOxiInDb == null)
            {
                return null;
            }

            // Clean those values in DB and then add new ones
            trialOxiInDb.Artifacts.Clear();
            trialOxiInDb.Artifacts.AddRange(trialOxi.Artifacts);
            trialOxiInDb.O2Steps.Clear();
            trialOxiInDb.O2Steps.AddRange(trialOxi.O2Steps);
            trialOxiInDb.Phases.Clear();
            trialOxiInDb.Phases.AddRange(trialOxi.Phases);

            trialOxiInDb.TrialSubType = trialOxi.TrialSubType;

            // Mark the trialOxi as modified
            dbContext.Update(trialOxiInDb);

            var rowsAffected = await dbContext.SaveChangesAsync();

            if (rowsAffected > 0)
            {
                return await GetOxiTrialByIdNoTrackAsync(trialOxiInDb.Id);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }

        return null;
    }
}
