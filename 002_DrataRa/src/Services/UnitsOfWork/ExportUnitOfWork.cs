/*
 * Prepares the data an export screen works from. Load reads undeleted groups as id/description
 * pairs sorted by description, and undeleted patients as view models, all preselected. It then
 * attaches each patient's group ids from the patient-group link rows, so Load must run before
 * Patients or Groups are read. InitializeSessions stores a session list and computes the earliest
 * and latest trial time across all of those sessions.
 */
using Microsoft.EntityFrameworkCore;
using SyviVia;
using SyviVia.Interfaces.Repositories;
using BradeRio;
using DrataRa.Helper;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.ViewModels;

namespace DrataRa.Services.UnitsOfWork
{
    public class ExportUnitOfWork : BaseDesertUnitOfWork, IExportUnitOfWork
    {

        public List<Tuple<int, string>> Groups { get; private set; }

        public List<ExportPatientItemViewModel> Patients { get; private set; }

        public Tuple<DateTime?, DateTime?> MinMax { get; private set; }

        public List<Session> Sessions { get; private set; }

        public ExportUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository)
        : base(dbContext, logEntryRepository)
        {
        }

        /// <summary>
        /// Needs Patients to be filled, so only Load calls it, as its last step. Link rows whose
        /// patient is not in Patients are skipped, and the search for each link scans the whole
        /// list.
        /// </summary>
        private void RelateGroupsToPatients()
        {
            Set<PatientGroup>().ToList().ForEach(pg =>
            {
                var patient = Patients.FirstOrDefault(p => p.Id == pg.PatientId);

                if (patient != null)
                {
                    if (patient.GruopIds == null)
                        patient.GruopIds = new();

                    patient.GruopIds.Add(pg.GroupId);
                }

            });
        }

        public void Load()
        {
            Groups = GetUndeleted<Group>().AsNoTracking()
                .AsEnumerable().Distinct()
                .Select(x => new Tuple<int, string>(x.Id, x.Description))
                .OrderBy(x => x.Item2).ToList();

            // Sorts by the upper-cased "FIRST LAST" name, then by the short-date text, so two
            // patients with the same name are ordered by that string and not by the real date.
            Patients = GetUndeleted<Patient>().AsNoTracking().AsEnumerable().Select(x => new ExportPatientItemViewModel
            {
                CompleteName = string.Format("{0} {1}", x.FirstName.ToUpper(), x.LastName.ToUpper()),
                BirthDate = x.DateOfBirth.ToShortDateString(),
                Id = x.Id,
                IsSelected = true,
                GruopIds = new(),
                Gender = x.Gender.ToCustomString(),
                NameIntitials = PatientService.GetInitials(x.LastName, x.FirstName)
            }).OrderBy(x => x.CompleteName).ThenBy(x => x.BirthDate).ToList();

            RelateGroupsToPatients();
        }

        public List<Session> LoadSessions()
        {
            return GetUndeleted<Session>().ToList();
        }

        public void InitializeSessions(List<Session> sessions)
        {
            // Only a null argument falls back to the full Session set, which this line does not
            // filter with GetUndeleted as LoadSessions does. An empty list is kept as it is.
            Sessions = sessions ?? Set<Session>().ToList();

            // Resets the range first, so an empty session or trial list gives (null, null) and not
            // the range from an earlier call.
            MinMax = new Tuple<DateTime?, DateTime?>(null, null);

            if (Sessions is not null && Sessions.Any())
            {
                // Each session's Trials collection must be loaded and not null, or SelectMany
                // throws.
                var trials = new List<Trial>(Sessions.SelectMany(s => s.Trials));

                if (trials is not null && trials.Any())
                { 
                   // Example: trials at 09:00 and 14:30 give MinMax = (09:00, 14:30).
                   MinMax = new Tuple<DateTime?, DateTime?>(trials.Min(t => t.DateAndTime), trials.Max(t => t.DateAndTime));
                }
            }

        }
    }
}
