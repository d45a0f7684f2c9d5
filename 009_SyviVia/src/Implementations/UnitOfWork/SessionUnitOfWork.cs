/*
 * Loads, filters, pages, recalculates and soft-deletes test sessions on top of the shared Entity
 * Framework unit of work. Every method goes through its GetUndeleted, Set, SaveDbContext and
 * AddLogEntry helpers. Reads usually order by session date and page with a zero-based page index.
 * Writes change tracked entities on the shared dbContext and then commit them with a single
 * SaveDbContext call. The two Generate methods supply the session text and type number for an
 * audit entry, and the two overrides extend the base save and soft delete for spirometry sessions
 * and their trials.
 */
using Microsoft.EntityFrameworkCore;
using SyviVia.Interfaces;
using SyviVia.Enums;
using SyviVia.Interfaces.Repositories;
using SyviVia.Interfaces.UnitOfWork;
using SyviVia.Extensions;
using SyviVia.Model;
using BradeRio;
using VeldaTia.Spirometry;
using VeldaTia;

namespace SyviVia.Implementations.UnitOfWork
{
    /// <summary>
    /// The session unit
    /// </summary>
    public class SessionUnitOfWork : EntityFrameworkUnitOfWork, ISessionUnitOfWork, ILoggingUnitOfWork
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="SessionUnitOfWork"/> class.
        /// </summary>
        /// <param name="dbContext">The database context.</param>
        /// <param name="logEntryRepository">The log entry repository.</param>
        public SessionUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
        {
        }

        /// <summary>
        /// Recalculates session interpretation.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="interpretationConfiguration">The interpretation configuration.</param>
        /// <param name="forcedBestTrialId">The forced best trial identifier.</param>
        /// <param name="resetBestOrder">if set to <c>true</c> [reset best order].</param>
        /// <param name="saveAfter">if set to <c>true</c> [save after].</param>
        /// <param name="fillSessionInfoFromPatient">if set to <c>true</c> [fill session information from patient].</param>
        /// <returns></returns>
        public async Task<Session> RecalculateSessionInterpretation(int sessionId,
                                                                    VeldaTiaConfiguration interpretationConfiguration,
                                                                    int? forcedBestTrialId,
                                                                    bool resetBestOrder, bool saveAfter, bool fillSessionInfoFromPatient)
        {
            // Only SessionSpiro instances are recalculated; any other session type keeps its
            // stored interpretation, though it can still take patient info and be saved below.
            var session = await GetById<Session>(sessionId);
            if (session is SessionSpiro spiro)
            {
                // The calculation works in memory on the loaded session and its trials, and all
                // options pass straight through; nothing reaches the database unless saveAfter is
                // set.
                spiro.CalculateSessionInterpretation(true, interpretationConfiguration, forcedBestTrialId, resetBestOrder: resetBestOrder);
            }

            if (fillSessionInfoFromPatient)
            {
                // Runs after the recalculation, so what it copies from the patient is the last
                // change made before any save.
                session.FillSessionInfoFromPatient();
            }

            if (saveAfter)
            {
                // Each trial is marked for update on its own because the recalculation may change
                // trial values as well as session values; then the session is marked, and one
                // SaveDbContext commits them together.
                foreach (var trial in session.Trials)
                {
                    dbContext.Update(trial);
                }
                dbContext.Update(session);

                SaveDbContext();
            }

            // The session is returned in every case, so a caller passing saveAfter false still
            // gets the recalculated result without it being stored.
            return session;
        }

        /// <summary>
        /// Gets the session FVC.
        /// </summary>
        /// <param name="patientId">The patient identifier.</param>
        /// <returns></returns>
        public Task<Session> GetSessionFvc(int patientId)
        {
            // Matches an undeleted spirometry session of this patient dated today by calendar day
            // only, so a session at 23:59 yesterday is not found while one at 00:01 today is; with
            // no match the result is null.
            return GetUndeleted<Session>().FirstOrDefaultAsync(
                x => x.PatientId == patientId
                && x.SessionType == SessionType.Spirometry
                && x.DateAndTime.Date == DateTime.Today);
        }

        /// <summary>
        /// Gets the last results.
        /// </summary>
        /// <typeparam name="S"></typeparam>
        /// <param name="patientId">The patient identifier.</param>
        /// <param name="quantity">The quantity.</param>
        /// <returns></returns>
        public Task<List<S>> GetLastResults<S>(int patientId, int quantity) where S : Session
        {
            // Newest first: with quantity 3 and five sessions, the three latest by DateAndTime
            // come back, newest at index 0; S narrows the query to one session subtype.
            return GetUndeleted<S>()
                .Where(s => s.PatientId == patientId)
                .OrderByDescending(s => s.DateAndTime)
                .Take(quantity)
                .ToListAsync();
        }

        /// <summary>
        /// Gets all sessions.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="quantity">The quantity.</param>
        /// <param name="filters">The filters.</param>
        /// <param name="orderBy">The order by.</param>
        /// <returns></returns>
        public async Task<List<Session>> GetAllSessions(int page, int quantity, SearchFilter filters, OrderBy? orderBy)
        {
            // Result filters take the filtered path; without them only date ordering and paging
            // apply.
            if (filters != null && filters.IsResultFilters)
            {
                // A text search that resolved to no patient groups and no patients cannot match
                // anything, so an empty list is returned without querying.
                if (!string.IsNullOrEmpty(filters.TextSearch) && filters.PatientGroupIds.Count() < 1 && filters.PatientIds.Count() < 1)
                {
                    return new List<Session>();
                }

                // The three undeleted queries are handed to the filter, which composes them into
                // one session query; nothing runs until ToListAsync.
                IQueryable<Session> sessionsQuery = GetUndeleted<Session>();
                IQueryable<PatientGroup> patientGroupQuery = GetUndeleted<PatientGroup>();
                IQueryable<Trial> trialsQuery = GetUndeleted<Trial>();

                sessionsQuery = filters.FilterSessionQuery(sessionsQuery, patientGroupQuery, trialsQuery);

                // Page is zero-based: page 2 with quantity 20 skips 40 rows and returns rows 41 to
                // 60; orderBy is not applied in this branch.
                return await sessionsQuery.Skip(page * quantity).Take(quantity).ToListAsync();
            }
            else
            {
                // Sorts by DateAndTime in the direction orderBy gives, then pages the same
                // zero-based way as the filtered branch.
                return orderBy.HasValue && orderBy.Value.IsOrderByDescending() ?
                    await GetUndeleted<Session>().OrderByDescending(s => s.DateAndTime).Skip(page * quantity).Take(quantity).ToListAsync()
                    : await GetUndeleted<Session>().OrderBy(s => s.DateAndTime).Skip(page * quantity).Take(quantity).ToListAsync();
            }
        }

        /// <summary>
        /// Gets the doctor and technician.
        /// </summary>
        /// <returns></returns>
        public Task<IEnumerable<string>> GetDoctorAndTechnician()
        {
            // Merges doctor and technician names from sessions with technician names from
            // calibrations, keeping only non-empty names; each query runs at once through ToList.
            var all = new List<string>();
            all.AddRange((from session in Set<Session>() select session.Doctor).Where(y => !string.IsNullOrEmpty(y)).Distinct().ToList());
            all.AddRange((from session in Set<Session>() select session.Technician).Where(y => !string.IsNullOrEmpty(y)).Distinct().ToList());
            all.AddRange((from calibration in Set<Calibration>() select calibration.Technician).Where(c => !string.IsNullOrEmpty(c)).ToList());

            // The final Distinct removes names found in more than one source, such as one person
            // recorded both as doctor and technician; the work is synchronous and returned as a
            // completed Task.
            return Task.FromResult(all.Distinct());
        }

        /// <summary>
        /// Gets the last session.
        /// </summary>
        /// <param name="patientId">The patient identifier.</param>
        /// <param name="sessionType">Type of the spirometry.</param>
        /// <param name="getOtherPatientsSession">if set to <c>true</c> [get other patients session].</param>
        /// <returns></returns>
        public async Task<Session> GetLastSession(int patientId, SessionType? sessionType, bool getOtherPatientsSession)
        {
            // First looks for this patient's newest undeleted session, of the given type when
            // sessionType has a value or of any type when it does not.
            var session = sessionType.HasValue ? await GetUndeleted<Session>().Where(x => x.PatientId == patientId && x.SessionType == sessionType).OrderByDescending(x => x.DateAndTime).FirstOrDefaultAsync() : await GetUndeleted<Session>().Where(x => x.PatientId == patientId).OrderByDescending(x => x.DateAndTime).FirstOrDefaultAsync();

            // When the patient has none and getOtherPatientsSession is set, falls back to the
            // newest session of that type from any patient.
            if (sessionType.HasValue && session == null && getOtherPatientsSession)
            {
                session = await GetUndeleted<Session>().Where(x => x.SessionType == sessionType).OrderByDescending(x => x.DateAndTime).FirstOrDefaultAsync();
            }

            // The same fallback without a type takes the newest undeleted session of any patient;
            // if nothing is found at all, null is returned.
            if (!sessionType.HasValue && session == null && getOtherPatientsSession)
            {
                session = await GetUndeleted<Session>().OrderByDescending(x => x.DateAndTime).FirstOrDefaultAsync();
            }

            return session;
        }

        /// <summary>
        /// Updates the medical report.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="medicalReport">The medical report.</param>
        /// <returns></returns>
        public SaveActionResult UpdateMedicalReport(int sessionId, string medicalReport)
        {
            // Looks the session up by Id through Set rather than GetUndeleted; an unknown Id gives
            // a result with zero affected rows and no log entry.
            Session session = Set<Session>().SingleOrDefault(s => s.Id == sessionId);
            if (session == null)
            {
                return new SaveActionResult(sessionId, 0);
            }

            // An unchanged report, including both values null, counts as one affected row so
            // callers treat it as success, yet nothing is saved or logged.
            if (string.Equals(session.MedicalReport, medicalReport))
            {
                // Nothing to do
                return new SaveActionResult(sessionId, 1);
            }

            session.MedicalReport = medicalReport;
            int affectedRows = SaveDbContext();

            // The log entry is written only after a save that changed rows, so an empty save
            // leaves no audit record.
            if (affectedRows > 0)
            {
                AddLogEntry(session, LogSubCategory.UPDATE, LogAction.SESSION_UPDATED_CONCLUSIONS);
            }

            return new SaveActionResult(sessionId, affectedRows);
        }

        /// <summary>
        /// Generates the additional description.
        /// </summary>
        /// <typeparam name="M"></typeparam>
        /// <param name="model">The model.</param>
        /// <returns></returns>
        public string GenerateAdditionalDescription<M>(M model)
        {
            if (model is Session session)
            {
                // Falls back to PatientId when the Patient navigation is null, so the description
                // still identifies the patient by number.
                return $"{Properties.LogResources.SessionDate}: {session.DateAndTime.ToShortDateString()} - {Properties.LogResources.SessionPatient}: {session.Patient?.ToString() ?? session.PatientId.ToString()}";
            }

            // Models that are not sessions get an empty description.
            return "";
        }

        /// <summary>
        /// Generates the additional values.
        /// </summary>
        /// <typeparam name="M"></typeparam>
        /// <param name="model">The model.</param>
        /// <returns></returns>
        public int[] GenerateAdditionalValues<M>(M model)
        {
            if (model is Session session)
            {
                // The session type is logged as its integer enum value; any other model gets an
                // empty array.
                return new int[] { (int)session.SessionType };
            }
            return [];
        }

        protected override SaveActionResult SaveEntityInternal<T>(T entity, bool writeLog, LogAction? action)
        {
            // For spirometry sessions, the two compressed values on SpirometryDetails are read and
            // discarded before the base save runs, so that relationship is loaded at save time;
            // other entities go straight to the base save.
            if (entity is SessionSpiro sessionSpiro)
            {
                // Force to load relationship
                _ = sessionSpiro.SpirometryDetails.BestAndPredictedValuesCompressed;
                _ = sessionSpiro.SpirometryDetails.BestPostValuesCompressed;
            }

            return base.SaveEntityInternal(entity, writeLog, action);
        }

        protected override SaveActionResult SoftDeleteInternal<T>(T model, bool writeLog = true)
        {
            if (model is Session session)
            {
                // Every trial of the session is flagged deleted and marked for update on the
                // shared context before the base soft delete runs, so the trials end up deleted
                // along with their session.
                foreach (var item in session.Trials)
                {
                    item.Deleted = true;
                    dbContext.Update(item);
                }

                return base.SoftDeleteInternal(session, writeLog);
            }

            // Models that are not sessions get the plain base soft delete.
            return base.SoftDeleteInternal(model, writeLog);
        }

    }
}
