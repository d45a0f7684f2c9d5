using SyviVia.Enums;
using SyviVia.Interfaces;
using SyviVia.Model;
using BradeRio;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DrataRa.Interfaces.UnitsOfWork;

public interface IPatientUnitOfWork : IBaseDesertUnitOfWork, ILoggingUnitOfWork
{
    /// <summary>
    /// Returns a list of all patient codes
    /// </summary>
    Task<List<string>> GetAllPatientCodesAsync();

    /// <summary>
    /// Returns a list of all patient codes
    /// </summary>
    List<string> GetAllPatientCodes();

    Task<SaveActionResult> SavePatient(Patient patient, bool writeLog = true, LogAction? action = null, string logDescription = "");

    /// <summary>
    ///     Loads patient with patientId
    /// </summary>
    /// <param name="patientId">pat id</param>
    /// <returns>patient</returns>
    Patient LoadPatient(int patientId);

    /// <summary>
    /// Number of patients in database
    /// </summary>
    Task<int> Count();

    /// <summary>
    /// Removes all patients with codes "Fake Patient"
    /// </summary>
    /// <param name="ids">Specific ids to remove</param>
    /// <returns>Async Task</returns>
    Task RemoveFakePatients(List<int> ids);
}
