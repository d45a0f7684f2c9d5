/*
 * Sets the printed table to PRINT_MVV_STANDARD; construction and all other behaviour are inherited from
 * PrintCustomizerViewModel.
 */
using BradeRio;
using DrataRa.Enums;


namespace DrataRa.ViewModels
{
    public class PrintMvvStandardCustomizerViewModel : PrintCustomizerViewModel
    {
        public PrintMvvStandardCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
        {
        }

        /// <summary>
        /// Does not vary with trialType or session, and the customisable list keeps the base class
        /// visibility.
        /// </summary>
        public override ParameterTableEnum ParameterTableEnum { get { return ParameterTableEnum.PRINT_MVV_STANDARD; } }
    }
}
