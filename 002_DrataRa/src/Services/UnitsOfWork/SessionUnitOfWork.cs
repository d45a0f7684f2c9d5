/*
 * Reads and updates sessions and their trials through an EF Core context, using the base unit of
 * work's GetUndeleted, Set, SoftDelete, SaveDbContext and AddLogEntry helpers. Lookups order
 * sessions newest first by DateAndTime and return the first match, or pick the session to print
 * and hide some of its trials on a clone. Deletes either go through the base SoftDelete or set
 * Deleted directly and save. Report updates add a log entry only when the save changed rows.
 */
using SymeTro.Utility;
using Microsoft.EntityFrameworkCore;
using SyviVia;
using SyviVia.Enums;
using SyviVia.Interfaces;
using SyviVia.Interfaces.Repositories;
using SyviVia.Model;
using BradeRio;
using DrataRa.Interfaces.UnitsOfWork;

namespace DrataRa.Services.UnitsOfWork
{
	public class SessionUnitOfWork : BaseDesertUnitOfWork, ISessionUnitOfWork
	{
		public SessionUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
		{

		}

		/// <summary>
		/// With no sessionType, returns the patient's newest session, or, if there is none and
		/// getOtherPatientsSession is set, the newest undeleted session of any patient. With a
		/// sessionType, both steps also filter on that type. Each step applies trialTypeToExclude,
		/// and null is returned when nothing matches.
		/// </summary>
		public async Task<Session> GetLastSessionAsync(int patientId, SessionType? sessionType, bool getOtherPatientsSession, TrialTypeCode? trialTypeToExclude = null)
		{
			var query = GetUndeleted<Session>().Include(x => x.PatientDetails);

			Session session;

			if (!sessionType.HasValue)
			{
				var queryableSessions = query.Where(x => x.PatientId == patientId).OrderByDescending(x => x.DateAndTime);
				session = await GetFirstSessionOrDefaultAsync(queryableSessions, trialTypeToExclude);

				if (session is null && getOtherPatientsSession)
				{
					var queryableOtherSessions = GetUndeleted<Session>().OrderByDescending(x => x.DateAndTime);
					session = await GetFirstSessionOrDefaultAsync(queryableOtherSessions, trialTypeToExclude);
				}
				return session;
			}

			var patientAndTypeQueryableSessions = query.Where(x => x.PatientId == patientId && x.SessionType == sessionType).OrderByDescending(x => x.DateAndTime);
			session = await GetFirstSessionOrDefaultAsync(patientAndTypeQueryableSessions, trialTypeToExclude);
			if (session is null && getOtherPatientsSession)
			{
				var queryableOtherSessions = query.Where(x => x.SessionType == sessionType).OrderByDescending(x => x.DateAndTime);
				session = await GetFirstSessionOrDefaultAsync(queryableOtherSessions, trialTypeToExclude);
			}

			return session;
		}

		/// <summary>
		/// Walks the patient's sessions newest first and returns the first printable one. Oximetry
		/// sessions, and spirometry sessions with an undeleted pre FVC trial, are returned as
		/// loaded. Otherwise a session with a pre VC trial, or failing that a pre MVV trial, is
		/// returned as a clone with the trial types that rank above it flagged deleted.
		/// </summary>
		public async Task<Session?> GetLastSessionToPrint(int patientId)
		{
			// The includes load worklists, devices, spirometry details and the oximetry phases,
			// artifacts and O2 steps, so the returned session carries what printing needs.
			var query = GetUndeleted<Session>()
				.Include(x => x.Patient).ThenInclude(p => p.Worklists).ThenInclude(w => w.Worklist)
				.Include(x => x.PatientDetails)
				.Include(x => x.Trials!).ThenInclude(t => t.Device!)
				.Include(x => (x as SessionSpiro).SpirometryDetails)
				.Include(x => x.Trials)
				.Where(x => !x.Deleted)
				.Include(x => x.Trials).ThenInclude(t => ((TrialOxi)t).Phases).ThenInclude(p => p.OxiPhase)
				.Include(x => x.Trials).ThenInclude(t => ((TrialOxi)t).Artifacts)
				.Include(x => x.Trials).ThenInclude(t => ((TrialOxi)t).O2Steps);

			var sessions = await query
				.Where(s => s.PatientId == patientId)
				.OrderByDescending(s => s.DateAndTime)
				.ToListAsync();

			foreach (var session in sessions)
			{
				var undeletedTrials = session.GetUndeletedTrials();

				if (session.SessionType == SessionType.Oximetry ||
					(session.SessionType == SessionType.Spirometry && undeletedTrials.Any(x => x.TrialType == TrialTypeCode.FVC && ((TrialSpiro)x).PrePostTrial == PrePostTrialCode.Pre)))
				{
					return session;
				}

				if (undeletedTrials.Any(x => x.TrialType == TrialTypeCode.VC && ((TrialSpiro)x).PrePostTrial == PrePostTrialCode.Pre))
				{
					var sessionSpiro = CloneAsSessionSpiro(session) as SessionSpiro;
					// FVC trials are hidden so the print shows the VC result; any MVV trials are
					// left as they are.
					sessionSpiro.Trials.Where(x => x.TrialType == TrialTypeCode.FVC).ForEach(x => x.Deleted = true);
					return sessionSpiro;
				}

				if (undeletedTrials.Any(x => x.TrialType == TrialTypeCode.MVV && ((TrialSpiro)x).PrePostTrial == PrePostTrialCode.Pre))
				{
					var sessionSpiro = CloneAsSessionSpiro(session) as SessionSpiro;
					sessionSpiro.Trials.Where(x => x.TrialType == TrialTypeCode.FVC || x.TrialType == TrialTypeCode.VC).ForEach(x => x.Deleted = true);
					return sessionSpiro;
				}
			}

			return null;
		}

		public async Task DeleteSessionsByPatientIds(IEnumerable<int> patientIds, bool writeLog = true)
		{
			// Sessions without a PatientId are skipped, and the list is materialized so the same
			// sessions are used for the trial deletes below.
			var sessionsToDelete = Set<Session>().Where(s => !s.Deleted && s.PatientId.HasValue && patientIds.Any(id => id == s.PatientId.Value)).ToList();

			if (sessionsToDelete.Any())
			{
				var sessionIds = sessionsToDelete.Select(s => s.Id);
				var result = await SoftDelete<Session>(sessionIds, writeLog);

				// Trials are soft-deleted only after the session delete reports success. Each
				// session's undeleted trials are deleted in their own call, and those results are
				// not checked.
				if (result.IsSuccessful)
				{
					foreach (var session in sessionsToDelete)
					{
						var trialIds = session.GetUndeletedTrials().Select(t => t.Id).ToList();
						await SoftDelete<Trial>(trialIds, writeLog);
					}
				}
			}
		}

		public Task<int> Count()
		{
			return GetUndeleted<Session>().CountAsync();
		}

		public Task<int> TrialCount(TrialTypeCode trialType)
		{
			return GetUndeleted<Trial>().Where(t => t.TrialType == trialType).CountAsync();
		}

		public Task DeleteSessionAndTrials(int sessionId)
		{
			// Deleted is set directly on the tracked entities rather than through SoftDelete, and
			// one SaveChangesAsync persists both sets.
			Set<Trial>().Where(t => t.SessionId == sessionId).ForEach(t => t.Deleted = true);

			Set<Session>().Where(s => s.Id == sessionId).ForEach(s => s.Deleted = true);

			return dbContext.SaveChangesAsync();
		}

		public Task<List<TrialSpiro>> GetAllPatientFvcTrials(int patientId)
		{
			// Collects FVC trials across all of the patient's undeleted spirometry sessions, drops
			// deleted or disabled trials, and orders them newest trial first.
			return GetUndeleted<SessionSpiro>().Where(s => s.PatientId == patientId)
				.SelectMany(s => s.Trials).Cast<TrialSpiro>().Where(t => !t.Deleted && !t.Disabled && t.TrialType == TrialTypeCode.FVC)
				.OrderByDescending(t => t.DateAndTime)
				.ToListAsync();
		}

		/// <summary>
		/// Returns 0 when the session is missing. Returns 1 without saving when the report is
		/// unchanged. Otherwise returns the number of rows saved.
		/// </summary>
		public SaveActionResult UpdateMedicalReport(int sessionId, string medicalReport)
		{
			var session = Set<Session>().SingleOrDefault(s => s.Id == sessionId);
			if (session is null)
			{
				return new SaveActionResult(sessionId, 0);
			}

			if (session.MedicalReport == medicalReport)
			{
				return new SaveActionResult(sessionId, 1);
			}

			session.MedicalReport = medicalReport;
			var returnValue = SaveDbContext();
			if (returnValue > 0)//if the session has been saved
			{
				AddLogEntry(session, LogSubCategory.UPDATE, LogAction.SESSION_UPDATED_CONCLUSIONS);
			}

			return new SaveActionResult(sessionId, returnValue);
		}

		/// <summary>
		/// Null arguments keep the stored value, so a caller can update any subset of the three
		/// fields. A missing session, or one that is not a SessionSpiro, gives a result of 0.
		/// </summary>
		public async Task<SaveActionResult> UpdateArtiQInfoAsync(int sessionId, string preQcgJsonResponse, string postQcgJsonResponse, string interpretationReport)
		{
			var session = await Set<SessionSpiro>().SingleOrDefaultAsync(s => s.Id == sessionId);
			if (session is null)
			{
				return new SaveActionResult(sessionId, 0);
			}

			if (preQcgJsonResponse is not null)
			{
				session.ArtiQPreQcgJson = preQcgJsonResponse;
			}

			if (postQcgJsonResponse is not null)
			{
				session.ArtiQPostQcgJson = postQcgJsonResponse;
			}

			if (interpretationReport is not null)
			{
				session.ArtiQInterpretationReport = interpretationReport;
			}

			var returnValue = await SaveDbContextAsync();
			if (returnValue > 0)//if the session has been saved
			{
				AddLogEntry(session, LogSubCategory.UPDATE, LogAction.SESSION_UPDATED_ARTIQINFO);
			}

			return new SaveActionResult(sessionId, returnValue);
		}

		/// <summary>
		/// With an exclusion, a session qualifies only if it has an undeleted trial of another
		/// type. For example, when excluding FVC, a session whose only undeleted trials are FVC is
		/// passed over, and so is a session with no trials.
		/// </summary>
		private async Task<Session> GetFirstSessionOrDefaultAsync(IQueryable<Session> queryableSessions, TrialTypeCode? trialTypeToExclude)
		{
			return trialTypeToExclude.HasValue
				? await queryableSessions.FirstOrDefaultAsync(s => s.Trials.Any(t => !t.Deleted && t.TrialType != trialTypeToExclude.Value))
				: await queryableSessions.FirstOrDefaultAsync();
		}

		/// <summary>
		/// The argument must be a SessionSpiro, because the result of the as-cast is dereferenced
		/// straight away.
		/// </summary>
		internal static SessionSpiro CloneAsSessionSpiro(Session session)
		{
			var sessionSpiro = session as SessionSpiro;

			_ = sessionSpiro.SpirometryDetails;
			_ = sessionSpiro.Patient;
			return sessionSpiro.Clone() as SessionSpiro;
		}
	}
}
