/*
 * Builds the result-detail list shown for one patient and one trial type. All non-deleted sessions
 * of the patient are loaded together with the patient and spirometry details, then filtered in
 * memory, ordered newest first and wrapped in view models. Each view model is tagged as bronchial
 * challenge, post or pre.
 */
using SyviVia;
using SyviVia.Interfaces.Repositories;
using BradeRio;
using DrataRa.Interfaces.UnitsOfWork;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrataRa.ViewModels;

namespace DrataRa.Services.UnitsOfWork;

public class SpirometryResultDetailUnitOfWork : BaseDesertUnitOfWork,
                                                ISpirometryResultDetailUnitOfWork
{
    public SpirometryResultDetailUnitOfWork(ValneviaDbContext dbContext,
                                            ILogEntryRepository logEntryRepository) : base(dbContext,
                                                                                           logEntryRepository)
    {
    }

    public async Task<List<SpirometryResultDetailListElementViewModel>> LoadPatientResultDetails(int patientId,
                                                                                                 TrialTypeCode trialType)
    {
        List<SessionSpiro> sessions = await Set<SessionSpiro>().Include(s => s.Patient)
                                                               .Include(s => s.SpirometryDetails)
                                                               .Where(s => s.PatientId == patientId &&
                                                                           s.Deleted == false)
                                                               .ToListAsync();
        // Runs on the already loaded list. A session is kept if it has an undeleted trial of the
        // requested type, or if it is less than three hours old even without such a trial. For
        // example, a session from 40 minutes ago with no FVC trial still appears in an FVC list.
        sessions = sessions.Where(s => s.GetUndeletedTrials()
                                        .Any(t =>
                                                 t.TrialType == trialType) ||
                                       (DateTime.Now > s.DateAndTime &&
                                        (DateTime.Now - s.DateAndTime)
                                        .TotalHours <
                                        3))
                           .ToList();
        var sessionDetailViewModels = new List<SpirometryResultDetailListElementViewModel>();
        foreach (SessionSpiro session in sessions.OrderByDescending(s => s.DateAndTime))
        {
            // The bronchial-challenge check takes priority; continue skips the pre/post
            // classification for those sessions.
            if (session.IsBronchoChall(trialType))
            {
                sessionDetailViewModels.Add(new SpirometryResultDetailListElementViewModel(session,
                                                                                           trialType,
                                                                                           PrePostTrialCode.BRCH));
                continue;
            }

            // Any session that is neither a bronchial challenge nor post is labelled pre.
            bool isPost = session.IsPost(trialType);
            sessionDetailViewModels.Add(new SpirometryResultDetailListElementViewModel(session,
                                                                                       trialType,
                                                                                       isPost
                                                                                           ? PrePostTrialCode.Post
                                                                                           : PrePostTrialCode.Pre));
        }

        return sessionDetailViewModels;
    }
}
