/*
 * Manages patient records in the database context, extending the base unit of work's soft delete
 * so that deleting patients also marks their sessions and those sessions' trials as deleted. It
 * also lists patient codes, loads one patient with its linked risk factors, groups and symptoms,
 * saves and counts patients, and soft-deletes fake patients that have no active sessions.
 * SavePatient shares the LogDescription property with GenerateAdditionalDescription, which reads
 * it while a log entry is written.
 */
using Microsoft.EntityFrameworkCore;
using SyviVia;
using SyviVia.Enums;
using SyviVia.Implementations.UnitOfWork;
using SyviVia.Interfaces.Repositories;
using SyviVia.Model;
using BradeRio;
using System;
using System.Collections.Generic;
using System.Linq;
using DrataRa.Interfaces.UnitsOfWork;
using System.Threading.Tasks;

namespace DrataRa.Services.UnitsOfWork;

public class PatientUnitOfWork : BaseDesertUnitOfWork, IPatientUnitOfWork
{
    /// <summary>
    /// Holds a caller's log description only while SavePatient writes its log entry, and is reset
    /// to empty afterwards.
    /// </summary>
    private string LogDescription { get; set; } = "";

    public PatientUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository)
        : base(dbContext, logEntryRepository)
    {

    }   

    /// <summary>
    /// Cascades the delete before the base call handles the patient itself: a patient with 2
    /// sessions of 3 trials each gets 6 trials and 2 sessions marked deleted, and 2 session DELETE
    /// entries, whatever writeLog says.
    /// </summary>
    protected override SaveActionResult SoftDeleteInternal<T>(T entity, bool writeLog)
    {
        if (entity is Patient patient)
        {
            foreach (var session in patient.Sessions)
            {
                session.Trials.ForEach(t =>
                {
                    t.Deleted = true;
                    dbContext.Update(t);           
                });

                session.Deleted = true;
                dbContext.Update(session);

                AddLogEntry(session, LogSubCategory.DELETE);
            }
        }

        return base.SoftDeleteInternal<T>(entity, writeLog);
    }

    /// <summary>
    /// Same cascade as the single-entity overload, applied to every patient when the collection is
    /// a sequence of Patient; any other entity type goes straight to the base.
    /// </summary>
    protected override SaveActionResult SoftDeleteInternal<T>(IEnumerable<T> entities, bool writeLog)
    {
        if (entities is IEnumerable<Patient> patients)
        {
            foreach (var patient in patients)
            {
                foreach (var session in patient.Sessions)
                {
                    session.Trials.ForEach(t =>
                    {
                        t.Deleted = true;
                        dbContext.Update(t);
                    });

                    session.Deleted = true;
                    dbContext.Update(session);

                    AddLogEntry(session, LogSubCategory.DELETE);
                }
            }
        }

        return base.SoftDeleteInternal<T>(entities, writeLog);
    }
    
    public Task<List<string>> GetAllPatientCodesAsync()
    {
        return base.Set<Patient>()
            .Select(p => p.Code)
            .AsNoTracking()
            .ToListAsync();
    }
    
    public List<string> GetAllPatientCodes()
    {
        return base.Set<Patient>()
            .Where(p => !p.Deleted)
            .Select(p => p.Code)
            .ToList();
    }

    public Patient LoadPatient(int patientId)
    {
        // First throws when no patient has this id, so callers get an exception rather than null.
        return Set<Patient>()
            .Include(p => p.PatientRiskFactor).ThenInclude(i => i.RiskFactor)
            .Include(p => p.PatientGroup).ThenInclude(i => i.Group)
            .Include(p => p.PatientSymptom).ThenInclude(i => i.Symptom)
            .Where(i => i.Id == patientId)
            .First();
    }

    public async Task<SaveActionResult> SavePatient(Patient patient, bool writeLog = true, LogAction? action = null, string logDescription = "")
    {
        // An Id of 0 means the patient is not yet stored and is added; any other Id updates the
        // existing row.
        bool create = patient?.Id == 0;
        Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry<Patient> entry;

        if (create)
        {
            entry = dbContext.Patients.Add(patient);
        }
        else
        {
            entry = dbContext.Patients.Update(patient);
        }

        var result = await SaveDbContextAsync();

        // The log is written only when the save changed at least one row.
        if (writeLog && result > 0)
        {
            LogDescription = logDescription;
            AddLogEntry(entry.Entity, LogCategory.DATABASE, create ? LogSubCategory.CREATE : LogSubCategory.UPDATE, action);
            LogDescription = "";
        }

        return new SaveActionResult(entry.Entity.Id, result);
    }

    public Task<int> Count()
    {
        // Counts only patients not marked deleted.
        return GetUndeleted<Patient>()
            .CountAsync();
    }

    public string GenerateAdditionalDescription<M>(M model)
    {
        var result = string.Empty;
        // Returns the pending description for Patient models and an empty string for any other
        // type.
        if (model is Patient)
        {
            result = LogDescription;
        }

        return result;
    }

    public int[] GenerateAdditionalValues<M>(M model)
    {
        return Array.Empty<int>();
    }

    public async Task RemoveFakePatients(List<int> ids)
    {
        // An empty list returns at once without querying.
        if(!ids.Any()) return;

        foreach (int patientId in ids)
        {
            Patient patient = await GetById<Patient>(patientId);
            if (patient.IsFakePatient)
            {
                // A fake patient is soft-deleted, without a log entry, only if every one of its
                // sessions is already deleted or it has none.
                if (!patient.Sessions.Any(s => !s.Deleted))
                {
                    await SoftDelete<Patient>(patient, false);
                }                   
            }                   
        }
    }
}
