/*
 * Produces a MIRDB export by pruning the connected database down to what the given sessions
 * reference. It deletes every Trial, SpirometryDetails, Session, PatientDetails and Patient row
 * whose id is not referenced by the sessions. When the anonymize setting is on, it also overwrites
 * patient names, then runs VACUUM. Progress is reported at fixed steps from 50 to 100, and any
 * exception becomes an ExportingEnd event.
 */
using SymeTro.Utility;
using Microsoft.EntityFrameworkCore;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Models.EventArgs;
using DrataRa.ViewModels;
using SyviVia;
using SyviVia.Enums;
using SyviVia.Interfaces.Repositories;
using BradeRio;
using PelnoRia.DbContexts;

namespace DrataRa.Services.UnitsOfWork
{
    public class ExportInLocalDbFormatUnitOfWork : BaseDesertUnitOfWork, ISpecificFileExportUnitOfWork
    {
        #region Public events

        public event EventHandler<ExportEventArgs> Progress;
        public event EventHandler<ExportProcessEndEventArgs> ExportingEnd;
        #endregion

        #region Public methods
        public virtual void OnProgress(ExportEventArgs e)
        {
            Progress?.Invoke(this, e);
        }

        public void OnExportingFailOver(ExportProcessEndEventArgs e)
        {
            ExportingEnd?.Invoke(this, e);
        }

        #endregion
        /// <summary>
        /// Both dispose-time behaviours are turned off, so the batch of deletions is not followed
        /// by the context's dispose event or a change-tracker clear.
        /// </summary>
        public ExportInLocalDbFormatUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
        {
            //auto-save disabled as we are running batch changes
            this.ShouldInvokeDbContextEventWhenDisposed = false;
            this.ShouldClearChangeTrackerWhenDisposed = false;
        }

        /// <summary>
        /// MIRDB is the only supported format; any other throws NotImplementedException before
        /// anything is deleted.
        /// </summary>
        public void Export(ExportInfoViewModel exportInfo, List<Session> sessions)
        {
            if (exportInfo.SelectedExportFileFormat == ExportFileFormats.MIRDB)
            {
                this.GetMirdbFileContent(sessions);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        private void GetMirdbFileContent(List<Session> sessions)
        {
            try
            {
                bool isAnonymized = UserService.Instance.GetBooleanSetting(SettingKey.Anonymize_Database);

                //Delete trials
                List<int> trialsOfSessionsIds = sessions.SelectMany((s) => s.Trials).Select((t) => t.Id).ToList();
                // Result blocks until GetAll completes, so this method runs synchronously.
                List<int> allDatabaseTrialsIds = this.GetAll<Trial>().Result.Select((t) => t.Id).ToList();
                // Except gives the database ids not referenced by the sessions. For example,
                // database trials {1,2,3} and session trials {2} delete 1 and 3.
                this.PersistentDelete<Trial>(allDatabaseTrialsIds.Except(trialsOfSessionsIds), false);
                this.OnProgress(new ExportEventArgs(50));

                //Delete spirometry details
                List<int> spirometryDetailsOfSessionsIds = sessions.OfType<SessionSpiro>().Select((s) => s.SpirometryDetails.Id).ToList();
                List<int> allSpirometryDetailsIds = this.GetAll<SpirometryDetails>().Result.Select((s) => s.Id).ToList();
                this.PersistentDelete<SpirometryDetails>(allSpirometryDetailsIds.Except(spirometryDetailsOfSessionsIds), false);
                this.OnProgress(new ExportEventArgs(60));

                //Delete sessions
                List<int> sessionsOfSessionsIds = sessions.Select((s) => s.Id).ToList();
                List<int> allSessionsIds = this.GetAll<Session>().Result.Select((s) => s.Id).ToList();
                this.PersistentDelete<Session>(allSessionsIds.Except(sessionsOfSessionsIds), false);
                this.OnProgress(new ExportEventArgs(70));

                //Delete patient details
                List<int> patientDetailsOfSessionsIds = sessions.Select((s) => s.PatientDetails.Id).ToList();
                List<int> allPatientsDetailsIds = this.GetAll<PatientDetails>().Result.Select((p) => p.Id).ToList();
                this.PersistentDelete<PatientDetails>(allPatientsDetailsIds.Except(patientDetailsOfSessionsIds), false);
                this.OnProgress(new ExportEventArgs(80));


                //Delete patient but not details that may be used in other sessions
                List<int> patientOfSessionsIds = sessions.Select((s) => s.Patient.Id).ToList();
                List<int> allPatientsIds = this.GetAll<Patient>().Result.Select((p) => p.Id).ToList();
                this.PersistentDelete<Patient>(allPatientsIds.Except(patientOfSessionsIds), false);

                // The 90 progress step is raised only on this branch. Every remaining patient gets
                // the same placeholder for both names.
                if (isAnonymized)
                {
                    this.OnProgress(new ExportEventArgs(90));
                    //Update all patient firstname and lastname of all patients in mirdb
                    this.Set<Patient>().ForEach((Patient p) => p.FirstName = p.LastName = "- - -");
                    this.SaveDbContext();
                }


                this.OnProgress(new ExportEventArgs(100));

                // VACUUM rebuilds the database file and reclaims the space freed by the deletions
                // above.
                string sql = "VACUUM;";
                ((PelnoRiaDbContext)this.dbContext).Database.ExecuteSqlRaw(sql);
            }
            catch (Exception e)
            {
                // Failures are reported only through ExportingEnd, and Export returns normally.
                this.OnExportingFailOver(new ExportProcessEndEventArgs(e));
            }
        }

    }
}
