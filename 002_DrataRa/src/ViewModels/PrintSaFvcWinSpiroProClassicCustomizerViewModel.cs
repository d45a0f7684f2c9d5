/*
 * Has the same shape as the classic customizer but pins the PRINT_SA_FVC_WINSPIROPRO_CLASSIC table instead.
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

    public override ParameterTableEnum ParameterTableEnum => ParameterTableEnum.PRINT_SA_FVC_WINSPIROPRO_CLASSIC;
}
