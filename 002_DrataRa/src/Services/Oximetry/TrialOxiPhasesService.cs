using DrataRa.Services.Oximetry.Interfaces;

namespace DrataRa.Services.Oximetry
{
    public class TrialOxiPhasesService: ITrialOxiPhasesService
    {
    }
}
