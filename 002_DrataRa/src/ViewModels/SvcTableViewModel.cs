/*
 * Parameters table for a session, with the trial type fixed to VC and all other behaviour
 * inherited from the base table.
 */
using BradeRio;

namespace DrataRa.ViewModels
{
    public class SvcTableViewModel : ParametersTableViewModel
    {

        public SvcTableViewModel(SessionSpiro session) : base(session)
        {
        }

        public override TrialTypeCode TrialType => TrialTypeCode.VC;
    }
}
