/*
 * Fixes the report table to PRINT_VC_STANDARD and inherits everything else unchanged from
 * PrintCustomizerViewModel.
 */
using BradeRio;
using DrataRa.Enums;


namespace DrataRa.ViewModels
{
    public class PrintVcStandardCustomizerViewModel : PrintCustomizerViewModel
    {
        public PrintVcStandardCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
        {
        }

        /// <summary>
        /// Ignores the trial type and session given to the constructor; the visibility of the
        /// customisable list stays as the base class decides.
        /// </summary>
        public override ParameterTableEnum ParameterTableEnum { get { return ParameterTableEnum.PRINT_VC_STANDARD; } }
    }
}
