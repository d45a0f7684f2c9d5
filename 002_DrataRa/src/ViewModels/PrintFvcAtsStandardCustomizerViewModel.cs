/*
 * Reuses the base print customizer unchanged and only fixes which parameter table it uses.
 */
using BradeRio;
using DrataRa.Enums;

namespace DrataRa.ViewModels;

public class PrintFvcAtsStandardCustomizerViewModel : PrintCustomizerViewModel
{
    public PrintFvcAtsStandardCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
    {
    }

    /// <summary>
    /// Constant, whatever trial type is passed to the constructor.
    /// </summary>
    public override ParameterTableEnum ParameterTableEnum => ParameterTableEnum.PRINT_FVC_ATS_STANDARD;
}
