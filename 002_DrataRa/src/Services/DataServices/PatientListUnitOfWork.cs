/*
 * Builds the paged patient list and single list items from the database context, and tracks
 * session ids queued for export. LoadPatients composes one query in order: non-deleted patients,
 * an optional trial-date window, an optional interoperability-id filter, a text filter, an
 * ordering and then a page. Each loaded patient becomes a view model, with a second-opinion count
 * added under the French culture. Export state is an in-memory list per instance, filled by
 * AddSessionToExport and emptied by RemoveSessionToExport.
 */
using SyviVia;
using SyviVia.Interfaces;
using SyviVia.Interfaces.Repositories;
using BradeRio;
using SeltaVel;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using DrataRa.Helpers;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Models;
using DrataRa.ViewModels.PatientList;

namespace DrataRa.Services.DataServices
{
    public class PatientListUnitOfWork : BaseDesertUnitOfWork, IPatientListUnitOfWork
    {
        public Session Session { get; set; }

        /// <summary>
        /// Session ids waiting to be sent. AddSessionToExport keeps each id at most once, so one
        /// Remove clears it; the list lives only as long as this instance.
        /// </summary>
        protected readonly List<int> NewSessionsNotSentYet = new List<int>();

        #region Constructor

        public PatientListUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
        {
        }

        #endregion Constructor

        #region Public methods

        /// <summary>
        /// Page is zero-based: page 2 with 20 per page skips 40 patients and returns the next 20. A
        /// query failure is handled inside and yields an empty or partial list instead of an
        /// exception.
        /// </summary>
        public virtual List<PatientListElementViewModel> GetPatientsList(int page, int quantityPerPage, PatientSearchConfiguration searchConfiguration, bool isSuggestions = false)
        {
            return LoadPatients(page, quantityPerPage, searchConfiguration, isSuggestions);
        }

        private List<PatientListElementViewModel> LoadPatients(int page, int quantityPerPage, PatientSearchConfiguration searchConfiguration, bool isSuggestions)
        {
            var patientList = new List<PatientListElementViewModel>();

            try
            {
                // A null search becomes empty; txtToSearch drops every space and upper-cases, so
                // "Doe John" becomes "DOEJOHN". With empty text every StartsWith("") test is true,
                // so no patient is filtered out by text.
                var txt = searchConfiguration.TextSearch ?? string.Empty;
                var txtToSearch = txt.Replace(" ", string.Empty).ToUpper();

                #region Filter patients (without order and pagination)

                var patientsQuery = Set<Patient>().Where(p => !p.Deleted);

                if (searchConfiguration.Filters != null && (
                    searchConfiguration.Filters.FromDate != null ||
                    searchConfiguration.Filters.ToDate != null
                    ))
                {
                    // A missing bound becomes the extreme date, so setting only FromDate means "on
                    // or after". A patient passes if any trial of any session falls inside the
                    // inclusive range.
                    var fromDate = searchConfiguration.Filters.FromDate ?? DateTime.MinValue;
                    var toDate = searchConfiguration.Filters.ToDate ?? DateTime.MaxValue;

                    patientsQuery = patientsQuery.Where(p => p.Sessions.Any(s => s.Trials.Any(t => t.DateAndTime >= fromDate && t.DateAndTime <= toDate)));
                }

                // Filter by IDs
                if (searchConfiguration.InteroperabilityIds.Count > 0)
                    patientsQuery = patientsQuery.Where(p => searchConfiguration.InteroperabilityIds.Contains(p.InteroperabilityId));

                // The raw text, not txtToSearch, picks the mode, so a single leading or trailing
                // space also switches to combined matching. Example: "Doe John" matches
                // LastName+FirstName "Doe"+"John" = "DOEJOHN", and "John Doe" matches the
                // FirstName+LastName order.
                if (txt.Contains(' '))
                {
                    // Support For Search First Name LastName (without configuration)
                    patientsQuery = patientsQuery.Where(p => (p.LastName + p.FirstName).Replace(" ", string.Empty).ToUpper().StartsWith(txtToSearch)
                    || (p.FirstName + p.LastName).Replace(" ", string.Empty).ToUpper().StartsWith(txtToSearch)
                    || p.Company.Replace(" ", string.Empty).ToUpper().StartsWith(txtToSearch));
                }
                else // Search One By One
                {
                    // Each field is trimmed, upper-cased and tested as a prefix: "doe" becomes
                    // "DOE" and matches a last name, first name, code or company starting with it.
                    patientsQuery = patientsQuery.Where(p => p.LastName.Trim().ToUpper().StartsWith(txtToSearch)
                                                                || p.FirstName.Trim().ToUpper().StartsWith(txtToSearch)
                                                                || p.Code.Trim().ToUpper().StartsWith(txtToSearch)
                                                                || p.Company.Trim().ToUpper().StartsWith(txtToSearch));
                }

                #endregion Filter patients (without order and pagination)

                #region Order

                // OrderBy holds one value, so at most one block below runs; if none matches, no
                // ordering is applied and paging follows the database's order. Name order
                // upper-cases only the last name; ties fall back to the first name as stored.
                if (searchConfiguration.OrderBy == PatientSearchConfiguration.OrderType.BY_NAME)
                {
                    if (searchConfiguration.IsAscendingOrder)
                    {
                        patientsQuery = patientsQuery.OrderBy(p => p.LastName.ToUpper()).ThenBy(p => p.FirstName);
                    }
                    else
                    {
                        patientsQuery = patientsQuery.OrderByDescending(p => p.LastName.ToUpper()).ThenByDescending(p => p.FirstName);
                    }
                }
                if (searchConfiguration.OrderBy == PatientSearchConfiguration.OrderType.BY_CREATION_DATE)
                {
                    if (searchConfiguration.IsAscendingOrder)
                    {
                        patientsQuery = patientsQuery.OrderBy(p => p.CreationDate);
                    }
                    else
                    {
                        patientsQuery = patientsQuery.OrderByDescending(p => p.CreationDate);
                    }
                }
                if (searchConfiguration.OrderBy == PatientSearchConfiguration.OrderType.BY_TEST_DATE)
                {
                    if (searchConfiguration.IsAscendingOrder)
                    {
                        patientsQuery = patientsQuery.OrderBy(p => p.Sessions.Max(s => s.DateAndTime));
                    }
                    else
                    {
                        patientsQuery = patientsQuery.OrderByDescending(p => p.Sessions.Max(s => s.DateAndTime));
                    }
                }

                if (searchConfiguration.OrderBy == PatientSearchConfiguration.OrderType.Code)
                {
                    patientsQuery = searchConfiguration.IsAscendingOrder ? patientsQuery.OrderBy(p => p.Code) : patientsQuery.OrderByDescending(p => p.Code);
                }

                #endregion Order

                List<Patient> pList;

                // In combined-text mode outside suggestions, AsEnumerable moves Skip and Take into
                // memory: the whole filtered, ordered set is loaded with sessions and then paged.
                // Otherwise the database pages first and only that page is loaded.
                if (txt.Contains(' ') && !isSuggestions)
                    pList = patientsQuery.Include(p => p.Sessions).AsEnumerable().Skip(page * quantityPerPage).Take(quantityPerPage).ToList(); // Change to AsEnumerable
                else
                    pList = patientsQuery.Skip(page * quantityPerPage).Take(quantityPerPage).Include(p => p.Sessions).ToList();

                // Resolved once for the whole loop and disposed when the method returns.
                using var secondOpinionUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISecondOpinionUnitOfWork>(); // For FR-VALNEVIA Covid-19

                foreach (var patient in pList)
                {
                    // A failure on one patient is handled and that patient is left out; the rest
                    // of the page still loads.
                    try
                    {
                        var item = new PatientListElementViewModel(patient);

                        if (CultureConfiguration.IsInFrance())
                        {
                            // Counts are taken over all of this patient's session ids, and Result
                            // blocks until the async count finishes.
                            var sessionIds = patient.Sessions.Select(s => s.Id).ToHashSet();
                            item.SOCount = secondOpinionUnitOfWork.CountSecondOpinionAsync(sessionIds).Result;
                        }

                        item.SetInfo(true);
                        item.SetSessionInfoPatientView();

                        patientList.Add(item);
                    }
                    catch (Exception ex)
                    {
                        ValneviaExceptionHandler.ManageException(ex, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when building or running the query fails; items added before the failure
                // are still returned.
                ValneviaExceptionHandler.ManageException(ex, true);
            }

            return patientList;
        }

        public virtual async Task<PatientListElementViewModel> GetPatientsListElementViewModel(int patientId)
        {
            // The synchronous query runs on a pool thread; First throws if no patient has this id,
            // and the loaded patient is not tracked.
            var item = new PatientListElementViewModel(await Task.Run(() => Set<Patient>().Where(p => p.Id == patientId).Include(p => p.Sessions).AsNoTracking().First()));

            item.SetInfo(true);
            item.SetSessionInfoPatientView();

            return item;
        }

        #region Search

        /// <summary>
        /// Filters the given list in memory by case-insensitive, current-culture prefix on last
        /// name, first name or code, replacing the caller's list through ref. A list that is not of
        /// patients is filtered by each session's patient; a null TextSearch leaves the list as it
        /// is. The return value is null in every case.
        /// </summary>
        private Group Search<T>(PatientSearchConfiguration searchConfiguration, ref List<T> patientDbSet)
        {
            if (patientDbSet == null)
                throw new ArgumentNullException(nameof(patientDbSet));

            if (searchConfiguration.TextSearch != null)
            {
                if (patientDbSet is List<Patient>)
                {
                    var item = patientDbSet as List<Patient>;
                    item = item.Where(s => s.LastName.StartsWith(searchConfiguration.TextSearch, StringComparison.CurrentCultureIgnoreCase)
                        || s.FirstName.StartsWith(searchConfiguration.TextSearch, StringComparison.CurrentCultureIgnoreCase)
                        || s.Code.ToString().StartsWith(searchConfiguration.TextSearch, StringComparison.CurrentCultureIgnoreCase)).ToList();

                    patientDbSet = new List<T>(item as IEnumerable<T>);
                }
                else
                {
                    var item = patientDbSet as List<Session>;
                    item = item.Where(s => s.Patient.LastName.StartsWith(searchConfiguration.TextSearch, StringComparison.CurrentCultureIgnoreCase)
                    || s.Patient.FirstName.StartsWith(searchConfiguration.TextSearch, StringComparison.CurrentCultureIgnoreCase)
                    || s.Patient.Code.ToString().StartsWith(searchConfiguration.TextSearch, StringComparison.CurrentCultureIgnoreCase)).ToList();

                    patientDbSet = new List<T>(item as IEnumerable<T>);
                }
            }

            return null;
        }

        #endregion Search

        #region Public transactions methods

        // new check if a patient with the same Code is already exist in the data base
        public virtual Patient ExistingPatientByCode(string code)
        {
            // Returns null when no non-deleted patient has this code; the result is untracked, so
            // edits to it are not saved through this context.
            return Set<Patient>().Where(item => item.Code.Equals(code) && !item.Deleted).AsNoTracking().FirstOrDefault();
        }

        public bool IsEsiAvailableForThePatient(int patientId)
        {
            // Loads the patient's non-deleted spirometry sessions with their non-deleted trials,
            // then checks in memory for any trial with an ESI parameter measured above zero; zero
            // or negative values count as no ESI.
            return Set<SessionSpiro>().AsNoTracking().Where(s => !s.Deleted && s.PatientId == patientId).Include(s => s.Trials.Where(t => !t.Deleted)).AsNoTracking().ToImmutableList().Exists(session => session.SpiroTrials.Any(t =>
                t.Parameters.Exists(param => param.Code == ParameterCode.ESI && param.MeasuredValue > 0)));
        }

        /// <summary>
        /// Gets sessions from the database related to the patientId.
        /// </summary>
        /// <param name="patientId">This id</param>
        public List<Session> GetPatientSessions(int patientId)
        {
            // No Deleted filter is applied, so deleted sessions are returned too, and they are
            // tracked.
            return Set<Session>().Where(s => s.PatientId == patientId).ToList();
        }

        // Remove new session from export list
        public void AddSessionToExport(int sessionId)
        {
            if (!NewSessionsNotSentYet.Contains(sessionId))
            {
                NewSessionsNotSentYet.Add(sessionId);
            }
        }

        public bool WillSendSessionWithId(int sessionId)
        {
            return NewSessionsNotSentYet.Contains(sessionId);
        }

        // Remove new session from export list
        public void RemoveSessionToExport(int sessionId)
        {
            // An id that is not in the list is ignored.
            NewSessionsNotSentYet.Remove(sessionId);
        }

        // the local list sends results nowhere: the interoperability lists override these
        public virtual Task<bool> SaveResults(int? sessionId) => Task.FromResult(false);

        public virtual bool IsClientConnected() => false;

        #endregion Public transactions methods

        #endregion Public methods
    }
}
