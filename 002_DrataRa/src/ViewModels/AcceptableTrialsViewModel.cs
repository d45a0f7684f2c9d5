/*
 * Counts the undeleted FVC trials of a session in the pre and post phases, and how many in each
 * phase are marked acceptable. A view can then show acceptable-of-total figures for each phase.
 */
using BradeRio;
using System.Linq;

namespace DrataRa.ViewModels;

public class AcceptableTrialsViewModel
{
    public bool AcceptableCountsVisible { get; } = true;
    public AcceptableTrialsViewModel(SessionSpiro session)
    {
        // With a null session all four counts stay 0, so both per-phase visibility flags read
        // false.
        if (session == null) return;

        var fvcTrials = session.GetUndeletedFVCTrials().ToList();
        var preFVC = fvcTrials.Where(t => t.PrePostTrial == PrePostTrialCode.Pre);
        var postFVC = fvcTrials.Where(t => t.PrePostTrial == PrePostTrialCode.Post);
        AcceptableTrialsCountPre = preFVC.Where(t => t.TrialAcceptability == AcceptabilityStatus.Acceptable).Count();
        AcceptableTrialsCountPost = postFVC.Where(t => t.TrialAcceptability == AcceptabilityStatus.Acceptable).Count();
        TotalTrialsCountPre = preFVC.Count();
        TotalTrialsCountPost = postFVC.Count();
    }
    public int AcceptableTrialsCountPre { get; set; }
    public int AcceptableTrialsCountPost { get; set; }
    public int TotalTrialsCountPre { get; set; }
    public int TotalTrialsCountPost { get; set; }

    /// <summary>
    /// A phase with no trials hides its counts. AcceptableCountsVisible is always true.
    /// </summary>
    public bool AcceptableCountsVisiblePre => TotalTrialsCountPre != 0;
    public bool AcceptableCountsVisiblePost => TotalTrialsCountPost != 0;
}
