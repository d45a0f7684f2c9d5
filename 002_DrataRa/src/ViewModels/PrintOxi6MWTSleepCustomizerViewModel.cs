/*
 * Selects the PRINT_OXI_6MWT table for printing and hides the customisable parameters list; all
 * other behaviour comes from PrintCustomizerViewModel.
 */
using BradeRio;
using DrataRa.Enums;


namespace DrataRa.ViewModels
{
    public class PrintOxi6MWTSleepCustomizerViewModel : PrintCustomizerViewModel
    {
        public PrintOxi6MWTSleepCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
        {
        }

        /// <summary>
        /// Same value for every instance, independent of the trialType argument.
        /// </summary>
        public override ParameterTableEnum ParameterTableEnum { get { return ParameterTableEnum.PRINT_OXI_6MWT; } }

        /// <summary>
        /// Constant false, so the list stays hidden for every session.
        /// </summary>
        public override bool IsCustomizableParametersListVisible { get { return false; } }
    }
}
