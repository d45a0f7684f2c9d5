/*
 * Adds no state or logic of its own; the base customizer handles the given trial type and session.
 */
using BradeRio;
using DrataRa.Enums;

namespace DrataRa.ViewModels;

public class PrintFvcWinSpiroProClassicCustomizerViewModel : PrintCustomizerViewModel
{
    public PrintFvcWinSpiroProClassicCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
    {
    }

    /// <summary>
    /// Returns the same value on every read, independent of the constructor arguments.
    /// </summary>
    public override ParameterTableEnum ParameterTableEnum => ParameterTableEnum.PRINT_FVC_WINSPIROPRO_CLASSIC;
}
