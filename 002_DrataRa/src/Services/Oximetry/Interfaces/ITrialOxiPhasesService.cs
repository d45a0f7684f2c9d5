/*
 * Attaches a phase to an oximetry trial for a time range, or detaches it.
 */
using System;
using System.Threading.Tasks;

namespace DrataRa.Services.Oximetry.Interfaces;

public interface ITrialOxiPhasesService
{
    Task AddPhaseAsync(int trialOxiId, int phaseId, DateTime startDate, DateTime endDate);
    Task RemovePhaseAsync(int trialOxiId, int phaseId);
}
