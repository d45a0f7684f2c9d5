/*
 * Reports the PRINT_OXI_HOLTER table and returns false for list visibility; both overrides ignore the
 * constructor input.
 */
using BradeRio;
using DrataRa.Enums;


namespace DrataRa.ViewModels
{
    public class PrintOxiHolterCustomizerViewModel : PrintCustomizerViewModel
    {
        /// <summary>
        /// Does no work of its own: trialType and session go to the base constructor as given.
        /// </summary>
        public PrintOxiHolterCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
        {
        }

        public override ParameterTableEnum ParameterTableEnum { get { return ParameterTableEnum.PRINT_OXI_HOLTER; } }

        public override bool IsCustomizableParametersListVisible { get { return false; } }
    }
}
