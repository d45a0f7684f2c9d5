/*
 * Supports recovering soft-deleted patients and trials. It lists deleted patients together with
 * active patients that still have deleted trials, filtered by a name prefix, and restores chosen
 * records by clearing their Deleted flag. Restoring a patient renames any code that would clash
 * with an active patient, and restoring a trial also reactivates its session. Both restore methods
 * load tracked entities, save through the inherited dbContext at once, and return the number of
 * rows written.
 */
using Microsoft.EntityFrameworkCore;
using SyviVia;
using SyviVia.Interfaces.Repositories;
using BradeRio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrataRa.Interfaces.UnitsOfWork;

namespace DrataRa.Services.UnitsOfWork
{
    public class RecoveryPatientsUnitOfWork : BaseDesertUnitOfWork, IRecoveryPatientsUnitOfWork
    {
        public RecoveryPatientsUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository) { }

        public async Task<IEnumerable<Patient>> GetDeletedPatients(string filterForName)
        {
            filterForName = filterForName?.ToLower();
            // The filter matches a lowercased, trimmed first or last name by prefix, so "sm" finds
            // "Smith". This first query takes only deleted patients.
            var allPatients = Set<Patient>().AsNoTracking().Where(p => p.LastName.Trim().ToLower().StartsWith(filterForName) || p.FirstName.Trim().ToLower().StartsWith(filterForName))
            .Where(p => p.Deleted).ToList();
            // The second query takes active patients with a deleted trial in any session. Since
            // one query needs Deleted and the other needs !Deleted, no patient appears in both
            // lists.
            var notDeletedPatientsThatHaveADeletedTrial = (await Set<Patient>().AsNoTracking().Where(p => p.LastName.Trim().ToLower().StartsWith(filterForName) || p.FirstName.Trim().ToLower().StartsWith(filterForName))
            .Where(p => !p.Deleted).Where(s => s.Sessions.Any(s => s.Trials.Any(t => t.Deleted))).ToListAsync()).ToList();
            allPatients.AddRange(notDeletedPatientsThatHaveADeletedTrial);
            return allPatients
                .OrderBy(p => p.LastName)
                .ThenBy(p => p.FirstName).ToList();
        }

        public int RestoreDeletedPatientsById(int[] iDs)
        {
            if (iDs == null || !iDs.Any())
            {
                return 0;
            }

            var patientsToUpdate = Set<Patient>().Where(p => iDs.Contains(p.Id)).ToList();
            if (patientsToUpdate == null)
            {
                return 0;
            }

            // Collects the codes of all active patients before any flag is changed, so each
            // restored patient is checked against the state before the restore.
            var idsOfNotDeletedPatients = Set<Patient>().Where(p => !p.Deleted).Select(p => p.Code).ToList();
            patientsToUpdate.ForEach(p =>
            {
                if (idsOfNotDeletedPatients.Contains(p.Code))
                {
                    // A clashing code gets the patient's Id appended, so code "A12" on patient 7
                    // becomes "A12-7".
                    p.Code += "-" + p.Id;
                }

                p.Deleted = false;
            });

            try
            {
                Set<Patient>().UpdateRange(patientsToUpdate);
                return dbContext.SaveChanges();
            }
            catch (Exception exc)
            {
                // Rethrows as a plain Exception that carries only the original message.
                throw new Exception(exc.Message);
            }
        }

        public int RestoreDeletedTrialsById(int[] iDs)
        {
            if (iDs == null || !iDs.Any())
            {
                return 0;
            }

            var trialsToUpdate = Set<Trial>().Where(p => iDs.Contains(p.Id)).ToList();

            if (trialsToUpdate == null)
            {
                return 0;
            }

            trialsToUpdate.ForEach(p =>
            {
                p.Deleted = false;
                // The owning session is reactivated along with the trial.
                p.Session.Deleted = false;
            });

            try
            {
                Set<Trial>().UpdateRange(trialsToUpdate);
                return dbContext.SaveChanges();
            }
            catch (Exception exc)
            {
                throw new Exception(exc.Message);
            }
        }

        public bool AnotherPatientAlreadyHasHisCode(int patientId, string code)
        {
            // Compares codes exactly and does not filter on Deleted, so a deleted patient's code
            // also counts as taken.
            return Set<Patient>().Where(p => !p.Id.Equals(patientId) && p.Code.Equals(code)).Count() > 0;
        }

        public Task<bool> PatientHasDeletedTrials(int patientId)
        {
            return Set<Session>().Where(s => s.PatientId == patientId).SelectMany(s => s.Trials).AnyAsync(t => t.Deleted);
        }

        public Task<List<Session>> GetPatientSessionsWithTrials(int patientId)
        {
            // Picks only sessions with at least one deleted trial, but Include loads every trial
            // of those sessions, deleted or not.
            return Set<Session>().Where(s => s.PatientId == patientId && s.Trials.Any(t => t.Deleted)).Include(s => s.Trials).ToListAsync();
        }
    }
}
