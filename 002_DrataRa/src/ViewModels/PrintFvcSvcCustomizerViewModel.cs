/*
 * Chooses the PRINT_FVC_SVC_ATS_STANDARD table for the printed report and otherwise inherits everything from
 * PrintCustomizerViewModel.
 */
using BradeRio;
using DrataRa.Enums;


namespace DrataRa.ViewModels
{
    public class PrintFvcSvcCustomizerViewModel : PrintCustomizerViewModel
    {
        public PrintFvcSvcCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
        {
        }

        /// <summary>
        /// Fixed regardless of the constructor input; list visibility is left to the base class.
        /// </summary>
        public override ParameterTableEnum ParameterTableEnum { get { return ParameterTableEnum.PRINT_FVC_SVC_ATS_STANDARD; } }
    }
}
