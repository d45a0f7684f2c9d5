/*
 * Adds, updates and deletes time-ranged artifact descriptions on an oximetry trial, or clears a
 * trial's artifacts. Each call reports success as a bool.
 */
using System;
using System.Threading.Tasks;

namespace DrataRa.Services.Oximetry.Interfaces;

public interface IOxiArtifactsService
{
    Task<bool> AddAsync(int trialOxiId, string description, DateTime startDate, DateTime endDate);
    Task<bool> UpdateAsync(int trialArtifactId, string description, DateTime startDate, DateTime endDate);
    Task<bool> DeleteAsync(int trialArtifactId);
    Task<bool> ClearAsync(int trialOxiId);
}
