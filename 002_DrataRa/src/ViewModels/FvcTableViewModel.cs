/*
 * Parameters table for a session, with the trial type fixed to FVC and everything else inherited
 * from the base table.
 */
using BradeRio;

namespace DrataRa.ViewModels
{
    public class FvcTableViewModel : ParametersTableViewModel
    {
        public FvcTableViewModel(SessionSpiro session) : base(session)
        {
        }

        public override TrialTypeCode TrialType => TrialTypeCode.FVC;
    }
}
