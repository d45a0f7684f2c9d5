/*
 * Results view model for VC trials that adds nothing to the base except the trial type.
 */
using BradeRio;

namespace DrataRa.ViewModels;

public class SvcResultsViewModel : BaseSpirometryResultsViewModel
{
    public SvcResultsViewModel(SessionSpiro session) : base(session, TrialTypeCode.VC)
    {

    }
}
