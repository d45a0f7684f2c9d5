/*
 * Passes the trial type and session straight to the base customizer and pins the parameter table
 * it uses.
 */
using BradeRio;
using DrataRa.Enums;

namespace DrataRa.ViewModels;

public class PrintFvcNioshOshaStaggeredCustomizerViewModel : PrintCustomizerViewModel
{
    public PrintFvcNioshOshaStaggeredCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
    {
    }

    /// <summary>
    /// This override is the only behaviour the subclass adds.
    /// </summary>
    public override ParameterTableEnum ParameterTableEnum => ParameterTableEnum.PRINT_FVC_NIOSH_OSHA_STAGGERED;
}
