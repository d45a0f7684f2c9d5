/*
 * Adds time-ranged oxygen phases to an oximetry trial, each with a phase type and a float amount.
 * It removes one phase by id or clears a trial.
 */
using BradeRio;
using System;
using System.Threading.Tasks;

namespace DrataRa.Services.Oximetry.Interfaces;

public interface ITrialOxiO2StepService
{
    Task<bool> AddPhaseAsync(
        int trialOxiId,
        string description,
        DateTime startDate,
        DateTime endDate,
        OxygenPhaseType phaseType,
        float amount);

    Task<bool> RemovePhaseAsync(int trialOxiO2PhaseId);
    Task<bool> ClearAsync(int trialOxiId);
}
