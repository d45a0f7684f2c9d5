// What the add-oxygen window returns: the kind of oxygen given and its amount (bolus, or L/min for continuous flow).
using BradeRio;

namespace DrataRa.Common.ViewModels.PlotHelpers;

public class AddOxygenStepResult
{
    public AddOxygenStepResult(OxygenPhaseType phaseType, float amount)
    {
        PhaseType = phaseType;
        Amount = amount;
    }

    public OxygenPhaseType PhaseType { get; }
    public float Amount { get; }
}
