// The test list: sessions filtered by patient, text, trial kind and date, ordered by date and paged.
using Microsoft.EntityFrameworkCore;
using SyviVia;
using SyviVia.Interfaces.Repositories;
using BradeRio;
using DrataRa.Models;
using DrataRa.ViewModels;

namespace DrataRa.Services;

public class TestListUnitOfWork : BaseDesertUnitOfWork, ITestListUnitOfWork
{
    /// <summary>
    /// All data access goes through the base class with this context.
    /// </summary>
    public TestListUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
    {
    }

    /// <summary>
    /// page is zero-based. A session appears only if it and its patient are not deleted and it
    /// passes every filter that is set.
    /// </summary>
    public async Task<IEnumerable<TestListElementViewModel>> GetTestsListAsync(int page, int elementsEachPage, TestSearchConfiguration searchConfiguration)
    {
        // The patient's own Deleted flag is checked here, so sessions of a deleted patient drop
        // out of the list.
        IQueryable<Session> query = GetUndeleted<Session>().Include(s => s.Patient).Include(s => s.Trials).Where(s => !s.Patient.Deleted);

        if (searchConfiguration.PatientId.HasValue)
            query = query.Where(s => s.PatientId == searchConfiguration.PatientId.Value);

        if (!string.IsNullOrWhiteSpace(searchConfiguration.TextSearch))
        {
            // Only surrounding spaces are removed; the text must match the start of the last name,
            // first name or code.
            string txt = searchConfiguration.TextSearch.Trim();
            query = query.Where(s => s.Patient.LastName.ToUpper().StartsWith(txt) || s.Patient.FirstName.ToUpper().StartsWith(txt) || s.Patient.Code.ToUpper().StartsWith(txt));
        }

        FiltersConfiguration filters = searchConfiguration.Filters;
        if (filters != null)
        {
            // Checked trial types are OR-ed. With FVC pre and MVV checked, a session qualifies
            // when any of its undeleted trials is a pre FVC trial or any MVV trial.
            if (filters.IsTrialTypeSet())
            {
                // A null flag counts as unchecked. Copying the flags to local bools lets the query
                // capture plain values.
                bool fvcPre = filters.IsFvcPre ?? false, fvcPost = filters.IsFvcPost ?? false, fvcBc = filters.IsFvcBronchoChallenge ?? false;
                bool vcPre = filters.IsSvcPre ?? false, vcPost = filters.IsSvcPost ?? false, mvv = filters.IsMvv ?? false, oxi = filters.IsOxi ?? false;
                // The casts to TrialSpiro are translated into the SQL and are evaluated only after
                // TrialType has matched.
                query = query.Where(s => s.Trials.Any(t => !t.Deleted && (
                    (fvcPre && t.TrialType == TrialTypeCode.FVC && ((TrialSpiro)t).PrePostTrial == PrePostTrialCode.Pre) ||
                    (fvcPost && t.TrialType == TrialTypeCode.FVC && ((TrialSpiro)t).PrePostTrial == PrePostTrialCode.Post) ||
                    (fvcBc && t.TrialType == TrialTypeCode.FVC && ((TrialSpiro)t).PrePostTrial == PrePostTrialCode.BRCH) ||
                    (vcPre && t.TrialType == TrialTypeCode.VC && ((TrialSpiro)t).PrePostTrial == PrePostTrialCode.Pre) ||
                    (vcPost && t.TrialType == TrialTypeCode.VC && ((TrialSpiro)t).PrePostTrial == PrePostTrialCode.Post) ||
                    (mvv && t.TrialType == TrialTypeCode.MVV) ||
                    (oxi && t.TrialType == TrialTypeCode.Oximetry))));
            }
            // The bound is midnight at the start of FromDate, so that whole day is included.
            if (filters.FromDate.HasValue)
                query = query.Where(s => s.DateAndTime >= filters.FromDate.Value.Date);
            // With ToDate at 10:30 on some day, the bound becomes midnight at the start of the
            // next day, so the whole of that day is included.
            if (filters.ToDate.HasValue)
                query = query.Where(s => s.DateAndTime < filters.ToDate.Value.Date.AddDays(1));
        }

        // Sorting happens before paging, so pages follow date order.
        query = searchConfiguration.IsAscendingOrder ? query.OrderBy(s => s.DateAndTime) : query.OrderByDescending(s => s.DateAndTime);
        // With page 2 and 20 elements on each page, 40 rows are skipped and rows 41 to 60 are
        // returned.
        List<Session> sessions = await query.Skip(page * elementsEachPage).Take(elementsEachPage).ToListAsync();
        return sessions.Select(s => new TestListElementViewModel(s)).ToList();
    }

    public Task<SpirometryDetails> GetSpirometryDetailsAsync(int sessionId)
    {
        // Only the details are fetched; null when no session has that id.
        return Set<SessionSpiro>().Where(s => s.Id == sessionId).Select(s => s.SpirometryDetails).SingleOrDefaultAsync();
    }
}
