/*
 * Fixes the report table to PRINT_OXI_GENERIC and forces the customisable parameters list hidden; the
 * constructor only forwards its arguments to the base class.
 */
using BradeRio;
using DrataRa.Enums;


namespace DrataRa.ViewModels
{
    public class PrintOxiGenericCustomizerViewModel : PrintCustomizerViewModel
    {
        public PrintOxiGenericCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
        {
        }

        public override ParameterTableEnum ParameterTableEnum { get { return ParameterTableEnum.PRINT_OXI_GENERIC; } }

        /// <summary>
        /// Always false, whatever trial type or session was passed in.
        /// </summary>
        public override bool IsCustomizableParametersListVisible { get { return false; } }
    }
}
