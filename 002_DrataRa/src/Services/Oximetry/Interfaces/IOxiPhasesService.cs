/*
 * Lists all oximetry phases or only the custom ones. It creates a custom phase from a description
 * and a color, returning an int, and it updates or deletes custom phases and checks whether a
 * phase is in use.
 */
using BradeRio;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DrataRa.Services.Oximetry.Interfaces;

public interface IOxiPhasesService
{
    Task<List<OxiPhase>> GetAllAsync();
    Task<List<OxiPhase>> GetCustomPhasesAsync();
    Task<int> CreateCustomPhaseAsync(string description, string color);
    Task<bool> UpdateCustomPhaseAsync(int id, string description, string color);
    Task<bool> DeleteCustomPhaseAsync(int id);
    Task<bool> IsPhaseInUseAsync(int id);
}
