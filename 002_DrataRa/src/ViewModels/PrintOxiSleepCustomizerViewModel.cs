/*
 * Pins the printed table to PRINT_OXI_SLEEP and keeps the customisable parameters list hidden, passing
 * the constructor arguments straight to PrintCustomizerViewModel.
 */
using BradeRio;
using DrataRa.Enums;


namespace DrataRa.ViewModels
{
    public class PrintOxiSleepCustomizerViewModel : PrintCustomizerViewModel
    {
        public PrintOxiSleepCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
        {
        }

        public override ParameterTableEnum ParameterTableEnum { get { return ParameterTableEnum.PRINT_OXI_SLEEP; } }

        /// <summary>
        /// Constant false, so neither the trial type nor the session passed in can make the list
        /// appear.
        /// </summary>
        public override bool IsCustomizableParametersListVisible { get { return false; } }
    }
}
