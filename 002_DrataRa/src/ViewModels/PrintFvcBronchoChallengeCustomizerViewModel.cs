/*
 * Selects the PRINT_FVC_BRONCHO_CHALLENGE table for printing and hides the customisable
 * parameters list; the constructor forwards its arguments unchanged.
 */
using BradeRio;
using DrataRa.Enums;


namespace DrataRa.ViewModels
{
    public class PrintFvcBronchoChallengeCustomizerViewModel : PrintCustomizerViewModel
    {
        public PrintFvcBronchoChallengeCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
        {
        }

        /// <summary>
        /// Fixed value, whatever trial type or session was passed to the constructor.
        /// </summary>
        public override ParameterTableEnum ParameterTableEnum { get { return ParameterTableEnum.PRINT_FVC_BRONCHO_CHALLENGE; } }

        /// <summary>
        /// Always false, so the list never shows on this screen.
        /// </summary>
        public override bool IsCustomizableParametersListVisible { get { return false; } }
    }
}
