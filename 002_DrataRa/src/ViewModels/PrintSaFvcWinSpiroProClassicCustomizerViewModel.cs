/*
 * Has the same shape as the classic customizer but pins the SaFVCWinspiroProClassic table instead.
 */
using BradeRio;
using DrataRa.Enums;

namespace DrataRa.ViewModels;

public class PrintSaFvcWinSpiroProClassicCustomizerViewModel : PrintCustomizerViewModel
{
    /// <summary>
    /// Arguments are forwarded unchanged, and the body adds nothing.
    /// </summary>
    public PrintSaFvcWinSpiroProClassicCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
    {
    }

    public override ParameterTableEnum ParameterTableEnum => ParameterTableEnum.SaFVCWinspiroProClassic;
}
