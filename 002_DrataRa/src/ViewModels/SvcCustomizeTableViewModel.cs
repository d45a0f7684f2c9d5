using BradeRio;
using DrataRa.Enums;

namespace DrataRa.ViewModels;

/// <summary>Customization of the VC results table: its parameters, their order and the predicted / z-score columns.</summary>
public class SvcCustomizeTableViewModel : SpirometryTableCustomizerViewModel
{
    public SvcCustomizeTableViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
    {
    }

    public override TrialTypeCode TrialType => TrialTypeCode.VC;

    public override ParameterTableEnum ParameterTableEnum => ParameterTableEnum.Table2;
}
