using BradeRio;
using DrataRa.Enums;

namespace DrataRa.ViewModels;

/// <summary>Customization of the FVC results table: its parameters, their order and the predicted / z-score columns.</summary>
public class FvcCustomizeTableViewModel : SpirometryTableCustomizerViewModel
{
    public FvcCustomizeTableViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
    {
    }

    public override TrialTypeCode TrialType => TrialTypeCode.FVC;

    public override ParameterTableEnum ParameterTableEnum => ParameterTableEnum.Table1;
}
