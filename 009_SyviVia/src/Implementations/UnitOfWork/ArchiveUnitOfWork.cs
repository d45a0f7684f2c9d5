/*
 * Merges an imported Archive into the shared database context. Patients without sessions are
 * matched or given codes and handed over first. Each session is then matched against stored
 * patients and sessions and sorted as new, partly new or already stored. New sessions are added
 * whole, missing trials are appended to their stored session, and stored spirometry sessions get
 * their summary results overwritten from the device copy. InsertArchive only stages these changes;
 * SaveArchive saves them and then logs the import. The existing-code list and the list of patients
 * coded during this import are passed through every call, so later patients can reuse codes
 * assigned earlier.
 */
using SyviVia.Enums;
using SyviVia.Interfaces.Repositories;
using SyviVia.Interfaces.UnitOfWork;
using SyviVia.UnitsOfWork;
using BradeRio;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System;

namespace SyviVia.Implementations.UnitOfWork
{
    public class ArchiveUnitOfWork : EntityFrameworkUnitOfWork, IArchiveUnitOfWork
    {
        public ArchiveUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository) { }
        /// <summary>
        /// Stages the archive, saves, and only then logs, so the log receives the stored session
        /// Ids after the save. An archive with no sessions is still saved but is not
        /// logged.
        /// </summary>
        public async Task<int> SaveArchive(Archive archive, OriginType originType)
        {
            await InsertArchive(archive, originType);
            var result = await SaveDbContextAsync();
            if (archive.Sessions.Count > 0)
            {
                AddArchiveLogEntry(archive);
            }
            return result;
        }
        /// <summary>
        /// this method adds priors Ids to sessions and Trials if they exists
        /// </summary>
        public Task<Session?> SetIdForSavedSession(Session? session, List<string> existingPatientCodes)
        {
            if (session == null)
            {
                return Task.FromResult<Session?>(null);
            }
            // Runs the archive matching without an archive, so patients are always found by the
            // default name, birth date and device code rules, and uses a throwaway list of coded
            // patients. Missing trials are attached to the stored session through AddTrial. The
            // result is the stored session when one matches; otherwise it is the passed session,
            // with a code assigned if its patient is unsaved. Nothing is staged or saved here.
            var result = CompareSession(session, existingPatientCodes, new List<Patient>(), out Session? sessionFromDb, out List<Trial> newTrials);
            if (result == SessionSyncStatus.Session_Exists_With_Unsynced_Trials)
            {
                newTrials.ForEach(t => sessionFromDb.AddTrial(t));
            }
            return Task.FromResult(sessionFromDb);
        }

        /// <summary>
        /// Classifies one archive session and returns the entity to work with through session and
        /// the trials still to store through newTrials. With no stored patient or session, it
        /// returns the archive session and all its trials. With a stored session missing trials, it
        /// returns the stored session and only those trials. With every trial already stored, it
        /// returns the stored session and an empty list.
        /// </summary>
        private SessionSyncStatus CompareSession(Session sessionFromArchive, List<string> existingPatientCodes, List<Patient> addedPatientsFromArchive, out Session session, out List<Trial> newTrials, Archive? archive = null)
        {
            newTrials = new List<Trial>();
            var storedSessions = GetUndeleted<Session>();
            Session? sessionFromDb = null;
            Patient? existentPatient = null;
            // An archive without unique criteria falls back to the fixed name, birth date and
            // device code matching; otherwise the archive's own patient key decides identity.
            if (archive?.UniqueCriteria == null || !archive.UniqueCriteria.Any())
            {
                existentPatient = GetPatientIfExistsDefaultLogic(sessionFromArchive.Patient);
            }
            else
            {
                existentPatient = GetPatientIfExists(sessionFromArchive.Patient, archive);
            }
            if (existentPatient != null)
            {
                // Pointing the archive session at the stored patient keeps a second copy of that
                // patient from being inserted with the session.
                sessionFromArchive.Patient = existentPatient;
                sessionFromArchive.PatientId = existentPatient.Id;
                // A stored session counts as the same only if both its start time and its patient
                // match; the same time for another patient is a different session.
                sessionFromDb = storedSessions.FirstOrDefault(sess => sess.DateAndTime == sessionFromArchive.DateAndTime && sess.PatientId == sessionFromArchive.PatientId);
                if (sessionFromDb != null)
                {
                    session = sessionFromDb;
                    var lastGroupId = Set<Group>().OrderBy(pd => pd.Id).LastOrDefault()?.Id;
                    var lastRiskFactorId = Set<RiskFactor>().OrderBy(pd => pd.Id).LastOrDefault()?.Id;
                    bool allTrialsSync = true;
                    foreach (var trialFromDevice in sessionFromArchive.Trials.ToList())
                    {
                        // A trial is already stored when the stored session has one with the same
                        // timestamp and trial type, so trials of different types at the same
                        // instant are both kept.
                        var trialWithSameDateAndType = sessionFromDb.Trials.FirstOrDefault(tDb => tDb.DateAndTime == trialFromDevice.DateAndTime && tDb.TrialType == trialFromDevice.TrialType);
                        if (trialWithSameDateAndType == null)
                        {
                            // New trials are bound to the stored session by key because they are
                            // staged on their own, not through the session.
                            trialFromDevice.SessionId = session.Id;
                            newTrials.Add(trialFromDevice);
                            allTrialsSync = false;
                        }
                    }
                    if (allTrialsSync)
                    {
                        return SessionSyncStatus.Session_And_Trials_Synced;
                    }
                    return SessionSyncStatus.Session_Exists_With_Unsynced_Trials;
                }
            }
            if (sessionFromDb == null)
            {
                session = sessionFromArchive;
            }
            else
            {
                session = sessionFromDb;
            }
            // A patient found in the database arrives here with a non-zero Id, so SetPatientCodes
            // leaves its code alone.
            SetPatientCodes(session.Patient, existingPatientCodes, addedPatientsFromArchive);
            newTrials.AddRange(session.Trials);
            return SessionSyncStatus.Session_Doesnt_Exist_In_Database;
        }

        private void AddArchiveLogEntry(Archive archive)
        {
            // SaveArchive calls this only with at least one session, which the index into Sessions
            // relies on; that session's creator is credited for the whole archive.
            logEntryRepository.AddArchiveLogEntry(archive.Sessions[0].CreatorId, archive.Sessions.Select(s => s.Id != 0 ? s.Id : GetUndeleted<Session>().FirstOrDefault(db => db.DateAndTime == s.DateAndTime && db.PatientId == s.PatientId)?.Id ?? s.Id).ToArray());
        }

        private async Task InsertArchive(Archive archive, OriginType originType)
        {
            if (archive == null)
            {
                return;
            }
            // One origin record, stamped with the local time of this import, is shared by every
            // trial of every session in the archive.
            var trialOrigin = new TrialOrigin { ImportDateAndTime = DateTime.Now, OriginType = originType };
            List<Patient> addedPatientsFromArchive = new List<Patient>();
            List<Patient> patientsToSave = new List<Patient>();
            List<string> existingPatientCodesInDb;
            // The patient unit of work shares this context, and the code list read here is the one
            // every later code assignment in this import checks against.
            using (var patientUnitOfWork = new PatientUnitOfWork(dbContext, logEntryRepository))
            {
                existingPatientCodesInDb = await patientUnitOfWork.GetAllPatientCodes();
                foreach (var pat in archive.PatientsWithoutSessions)
                {
                    Patient? patient;
                    if (archive?.UniqueCriteria == null || !archive.UniqueCriteria.Any())
                    {
                        patient = GetPatientIfExistsDefaultLogic(pat);
                    }
                    else
                    {
                        patient = GetPatientIfExists(pat, archive);
                    }
                    if (patient == null)
                    {
                        SetPatientCodes(pat, existingPatientCodesInDb, addedPatientsFromArchive);
                        patientsToSave.Add(pat);
                    }
                }
                if (patientsToSave.Any())
                {
                    await patientUnitOfWork.SaveMultipleEntities(patientsToSave);
                }
            }
            foreach (var session in archive.Sessions)
            {
                foreach (var trial in session.Trials)
                {
                    trial.TrialOrigin = trialOrigin;
                }

                var patient = session.Patient;
                // Collapses duplicate patients inside the archive: each session whose patient has
                // the same trimmed, case-insensitive first and last name and the same birth date
                // is pointed at this session's Patient object. For file imports the codes must
                // also match, so equal names with different codes stay separate. Because the first
                // session already rewires all its matches, later passes change nothing, leaving
                // one instance per person.
                var sameSessions = archive.Sessions.FindAll(s =>
                {
                    if (s.Patient.LastName.Trim().ToLower() == patient.LastName.Trim().ToLower() && s.Patient.FirstName.Trim().ToLower() == patient.FirstName.Trim().ToLower())
                    {
                        if (s.Patient.DateOfBirth.Date == patient.DateOfBirth.Date)
                        {
                            return (originType != OriginType.FILE || (originType == OriginType.FILE && s.Patient.Code == patient.Code));
                        }
                    }
                    return false;
                });
                foreach (var s in sameSessions)
                {
                    s.Patient = patient;
                }
            }
            var devices = GetUndeleted<DeviceInfo>().ToList();

            using var sanitizerUnitOfWork = new SanitizerUnitOfWork(dbContext);

            var newSessions = new List<Session>();
            var newTrials = new List<Trial>();
            var updateSessions = new List<Session>();
            foreach (var session in archive.Sessions)
            {
                var syncResult = CompareSession(session, existingPatientCodesInDb, addedPatientsFromArchive, out Session sessionFromDb, out List<Trial> newTrialsInList, archive);
                if (sessionFromDb is SessionSpiro sessionSpiroFromDb)
                {
                    foreach (var spirometryTrial in sessionSpiroFromDb.Trials)
                    {
                        if (spirometryTrial.ParametersCompressed != null) { }
                    }
                }
                else
                {
                    sessionFromDb.Trials.ForEach(t =>
                    {
                        if (t.ParametersCompressed != null) { };
                        if (t.CurvePointsCompressed != null) { };
                    });
                }
                switch (syncResult)
                {
                    case SessionSyncStatus.Session_Doesnt_Exist_In_Database:
                        if (sessionFromDb is SessionSpiro spiroSessionFromDb)
                        {
                            if (spiroSessionFromDb.SpirometryDetails.BestAndPredictedValuesCompressed != null) { };
                            if (spiroSessionFromDb.SpirometryDetails.BestPostValuesCompressed != null) { };
                        }
                        // The session is added whole, so its patient and trials are staged along
                        // with it when the session list is added to the context.
                        sanitizerUnitOfWork.SanitizeSession(sessionFromDb, true);
                        newSessions.Add(sessionFromDb);
                        break;
                    // For a stored session with missing trials, only those trials are sanitised
                    // and staged; the stored session itself is not sanitised again.
                    case SessionSyncStatus.Session_Exists_With_Unsynced_Trials:
                        foreach (var trial in newTrialsInList)
                        {
                            sanitizerUnitOfWork.SanitizeTrial(trial);
                        }
                        if (sessionFromDb is SessionSpiro storedSpiroSession)
                        {
                            // The stored spirometry summary is overwritten with the device
                            // session's values, including best and predicted values, quality
                            // grades, repeatability, variability, predicted-value providers,
                            // interpretations and condition, whatever it held before.
                            var spirometryDetailsDevice = (session as SessionSpiro).SpirometryDetails;
                            storedSpiroSession.SpirometryDetails.BestAndPredictedValuesCompressed = spirometryDetailsDevice.BestAndPredictedValuesCompressed;
                            storedSpiroSession.SpirometryDetails.BestPostValuesCompressed = spirometryDetailsDevice.BestPostValuesCompressed;
                            storedSpiroSession.SpirometryDetails.ATS2005QualityControlGradePRE = spirometryDetailsDevice.ATS2005QualityControlGradePRE;
                            storedSpiroSession.SpirometryDetails.ATS2005QualityControlGradePOST = spirometryDetailsDevice.ATS2005QualityControlGradePOST;
                            storedSpiroSession.SpirometryDetails.Fev1QualityControlGrade = spirometryDetailsDevice.Fev1QualityControlGrade;
                            storedSpiroSession.SpirometryDetails.Fev1QualityControlGradePOST = spirometryDetailsDevice.Fev1QualityControlGradePOST;
                            storedSpiroSession.SpirometryDetails.FvcQualityControlGrade = spirometryDetailsDevice.FvcQualityControlGrade;
                            storedSpiroSession.SpirometryDetails.FvcQualityControlGradePOST = spirometryDetailsDevice.FvcQualityControlGradePOST;
                            storedSpiroSession.SpirometryDetails.QualityControlGradeVersion = spirometryDetailsDevice.QualityControlGradeVersion;
                            storedSpiroSession.SpirometryDetails.BronchoDilatationAnalysis = spirometryDetailsDevice.BronchoDilatationAnalysis;
                            storedSpiroSession.SpirometryDetails.InterpretationPre = spirometryDetailsDevice.InterpretationPre;
                            storedSpiroSession.SpirometryDetails.InterpretationPostBd = spirometryDetailsDevice.InterpretationPostBd;

                            storedSpiroSession.SpirometryDetails.Fev1PreRepeatability = spirometryDetailsDevice.Fev1PreRepeatability;
                            storedSpiroSession.SpirometryDetails.Fev1PostRepeatability = spirometryDetailsDevice.Fev1PostRepeatability;
                            storedSpiroSession.SpirometryDetails.FvcPreRepeatability = spirometryDetailsDevice.FvcPreRepeatability;
                            storedSpiroSession.SpirometryDetails.FvcPostRepeatability = spirometryDetailsDevice.FvcPostRepeatability;
                            storedSpiroSession.SpirometryDetails.PefPreRepeatability = spirometryDetailsDevice.PefPreRepeatability;
                            storedSpiroSession.SpirometryDetails.PefPostRepeatability = spirometryDetailsDevice.PefPostRepeatability;
                            storedSpiroSession.SpirometryDetails.VcPreRepeatability = spirometryDetailsDevice.VcPreRepeatability;
                            storedSpiroSession.SpirometryDetails.VcPostRepeatability = spirometryDetailsDevice.VcPostRepeatability;

                            storedSpiroSession.SpirometryDetails.VariabilityFev1 = spirometryDetailsDevice.VariabilityFev1;
                            storedSpiroSession.SpirometryDetails.VariabilityFev1Perc = spirometryDetailsDevice.VariabilityFev1Perc;
                            storedSpiroSession.SpirometryDetails.VariabilityFvc = spirometryDetailsDevice.VariabilityFvc;
                            storedSpiroSession.SpirometryDetails.VariabilityFvcPerc = spirometryDetailsDevice.VariabilityFvcPerc;

                            storedSpiroSession.SpirometryDetails.PrimaryPredictedProvider = spirometryDetailsDevice.PrimaryPredictedProvider;
                            storedSpiroSession.SpirometryDetails.SecondaryPredictedProvider = spirometryDetailsDevice.SecondaryPredictedProvider;
                            storedSpiroSession.SpirometryDetails.DevicePredictedProvider = spirometryDetailsDevice.DevicePredictedProvider;

                            storedSpiroSession.SpirometryDetails.PhysiopatologicalCondition = spirometryDetailsDevice.PhysiopatologicalCondition;

                            // Only spirometry sessions are queued for update; other stored
                            // sessions gain their trials without being marked modified.
                            updateSessions.Add(sessionFromDb);
                        }
                        newTrials.AddRange(newTrialsInList);
                        break;
                    case SessionSyncStatus.Session_And_Trials_Synced:
                        break;
                }
            }
            // These calls only stage changes: new sessions, separately added trials and modified
            // stored sessions are all written by the save that SaveArchive runs afterwards.
            dbContext.AddRange(newSessions);
            dbContext.AddRange(newTrials);
            dbContext.UpdateRange(updateSessions);
        }
        private Patient? GetPatientIfExists(Patient patientToCheck, Archive archive)
        {
            // All undeleted patients are pulled into memory because the archive's key function
            // runs in C#; the first patient whose key equals the incoming key is returned.
            var allPatients = GetUndeleted<Patient>().AsEnumerable();
            var keyToFind = archive.GeneratePatientKey(patientToCheck);
            return allPatients.FirstOrDefault(pat => archive.GeneratePatientKey(pat) == keyToFind);
        }

        private Patient? GetPatientIfExistsDefaultLogic(Patient patientToCheck)
        {
            Patient? existentPatient;
            var allPatients = GetUndeleted<Patient>();
            // Without a device code, identity is the first and last name, trimmed and
            // case-insensitive, plus the calendar date of birth.
            if (patientToCheck.CodIdFromDevice == null)
            {
                existentPatient = allPatients.FirstOrDefault(pat => pat.FirstName.Trim().ToLower() == patientToCheck.FirstName.Trim().ToLower() && pat.LastName.Trim().ToLower() == patientToCheck.LastName.Trim().ToLower() && pat.DateOfBirth.Date == patientToCheck.DateOfBirth.Date);
            }
            else
            {
                // With a device code, the code (trimmed, case-insensitive) and the full
                // DateOfBirth value are tried first, and the name match runs only if that fails.
                // This branch compares the whole value, while the name match compares only its
                // Date part.
                existentPatient = allPatients.FirstOrDefault(pat => pat.CodIdFromDevice.Trim().ToLower() == patientToCheck.CodIdFromDevice.Trim().ToLower() && pat.DateOfBirth == patientToCheck.DateOfBirth);
                if (existentPatient == null)
                {
                    existentPatient = allPatients.FirstOrDefault(pat => pat.FirstName.Trim().ToLower() == patientToCheck.FirstName.Trim().ToLower() && pat.LastName.Trim().ToLower() == patientToCheck.LastName.Trim().ToLower() && pat.DateOfBirth.Date == patientToCheck.DateOfBirth.Date);
                }
            }
            return existentPatient;
        }

        private void SetPatientCodes(Patient patient, List<string> existingPatientCodesInDb, List<Patient> addedPatientsFromArchive)
        {
            // Only unsaved patients, with an Id of 0, get codes.
            if (patient.Id == 0)
            {
                string numbers;
                // The numeric part is the text after the first underscore, left-padded with zeros
                // to four digits and prefixed with '#': 'A_12' gives '#0012', 'A_12345' gives
                // '#12345', 'A_1_2' gives '#0001'. Without an underscore the device code is used
                // as it stands; a missing code gives '#0001'.
                if (patient.CodIdFromDevice != null && patient.CodIdFromDevice.Contains("_"))
                {
                    numbers = patient.CodIdFromDevice.Split('_')[1];
                    while (numbers.Length < 4)
                    {
                        numbers = "0" + numbers;
                    }
                    numbers = "#" + numbers;
                }
                else
                {
                    numbers = patient.CodIdFromDevice ?? "#0001";
                }
                if (!string.IsNullOrEmpty(patient.Code))
                {
                    // A code the database already holds is not kept: the code of a same-name,
                    // same-birth-date patient coded earlier in this import is reused; otherwise
                    // the code is cleared so one is generated below.
                    if (existingPatientCodesInDb.Contains(patient.Code))
                    {
                        // SingleOrDefault throws if two patients in the added list share name and
                        // birth date.
                        var patientAdded = addedPatientsFromArchive.SingleOrDefault(p => p.FirstName.Trim().ToLower() == patient.FirstName.Trim().ToLower() && p.LastName.Trim().ToLower() == patient.LastName.Trim().ToLower() && p.DateOfBirth.Date == patient.DateOfBirth.Date);
                        patient.Code = patientAdded != null ? patientAdded.Code : null;
                    }
                    else
                    {
                        // A code new to the database is kept, unless a same-identity patient from
                        // this import already holds one, in which case that code is shared.
                        var patientAdded = addedPatientsFromArchive.SingleOrDefault(p => p.FirstName.Trim().ToLower() == patient.FirstName.Trim().ToLower() && p.LastName.Trim().ToLower() == patient.LastName.Trim().ToLower() && p.DateOfBirth.Date == patient.DateOfBirth.Date);
                        if (patientAdded != null)
                        {
                            patient.Code = patientAdded.Code;
                        }
                        else
                        {
                            addedPatientsFromArchive.Add(patient);
                        }
                    }
                }
                if(string.IsNullOrEmpty(patient.Code))
                {
                    // An empty code, whether missing or cleared above, is generated from the
                    // existing codes and the numeric part, and the patient is registered so later
                    // same-identity patients bringing a code take this one.
                    patient.Code = Utils.GenerateRandomPatientCode(existingPatientCodesInDb, numbers);
                    addedPatientsFromArchive.Add(patient);
                }
                // A patient with neither name gets the numeric part as last name and the fake
                // flag: device code 'X_7' gives last name '#0007'.
                if (string.IsNullOrEmpty(patient.LastName) && string.IsNullOrEmpty(patient.FirstName))
                {
                    patient.LastName = numbers;
                    patient.IsFakePatient = true;
                }
            }
        }
    }
}
