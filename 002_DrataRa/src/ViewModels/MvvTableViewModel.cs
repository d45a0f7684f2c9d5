/*
 * Parameters table for a session, with the trial type fixed to MVV and all other behaviour
 * inherited from the base table.
 */
using BradeRio;

namespace DrataRa.ViewModels
{
    public class MvvTableViewModel : ParametersTableViewModel
    {
        public MvvTableViewModel(SessionSpiro session) : base(session)
        {
        }

        public override TrialTypeCode TrialType => TrialTypeCode.MVV;
    }
}
