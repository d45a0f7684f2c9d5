using DrataRa.Services.Oximetry.Interfaces;

namespace DrataRa.Services.Oximetry
{
    public class TrialOxiO2StepService : ITrialOxiO2StepService
    {
    }
}
