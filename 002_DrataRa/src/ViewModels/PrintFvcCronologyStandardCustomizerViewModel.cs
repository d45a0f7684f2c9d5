/*
 * Picks the PRINT_FVC_CRONOLOGY table for the printed report and leaves construction and
 * all other behaviour to PrintCustomizerViewModel.
 */
using BradeRio;
using DrataRa.Enums;


namespace DrataRa.ViewModels
{
    public class PrintFvcCronologyStandardCustomizerViewModel : PrintCustomizerViewModel
    {
        public PrintFvcCronologyStandardCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
        {
        }

        /// <summary>
        /// Constant for every instance; this class does not override list visibility, so the base
        /// class value applies.
        /// </summary>
        public override ParameterTableEnum ParameterTableEnum { get { return ParameterTableEnum.PRINT_FVC_CRONOLOGY; } }
    }
}
