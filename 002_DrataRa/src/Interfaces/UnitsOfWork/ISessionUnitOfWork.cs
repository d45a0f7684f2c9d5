using System.Collections.Generic;
using System.Threading.Tasks;
using SyviVia.Interfaces;
using SyviVia.Model;
using BradeRio;

namespace DrataRa.Interfaces.UnitsOfWork;

public interface ISessionUnitOfWork : IBaseDesertUnitOfWork, IUnitOfWork
{
    /// <summary>
    /// Finds the last session (that have trials) ordered by id ASC
    /// </summary>
    /// <param name="patientId"></param>
    /// <param name="sessionType">
    /// <see cref="SessionType.Other"/> is used for sessions that can have different session types. Thus, an special criteria for these sessions is needed
    /// </param>
    /// <param name="getOtherPatientsSession">
    /// <c>true</c> filter by other patients so we only try to obtain this patients sessions
    /// <c>false</c> filter by the exact patient with <paramref name="patientId"/>
    /// </param>
    /// <param name="trialTypeToExclude">It's usefull for Esi because a session can have many different trial types</param>
    Task<Session> GetLastSessionAsync(int patientId, SessionType? sessionType, bool getOtherPatientsSession, TrialTypeCode? trialTypeToExclude = null);

    Task<Session> GetLastSessionToPrint(int patientId);

    /// <summary>
    /// Marks sessions as Deleted in bath of all the patients in the provided collection.
    /// </summary>
    /// <param name="patientIds">List of patients ids.</param>
    /// <param name="writeLog">Should be written a log</param>
    /// <returns>Async Task</returns>
    Task DeleteSessionsByPatientIds(IEnumerable<int> patientIds, bool writeLog = true);

    /// <summary>
    /// Returns the count of Non Deleted sessions
    /// </summary>
    Task<int> Count();

    /// <summary>
    /// Returns the count of active (not deleted) sessions in which there are trials of the provided speficic type
    /// </summary>
    Task<int> TrialCount(TrialTypeCode trialType);

    Task DeleteSessionAndTrials(int sessionId);

    /// <summary>
    /// Loads all fvc trials from a patients
    /// </summary>
    /// <param name="patientId">patient id</param>
    Task<List<TrialSpiro>> GetAllPatientFvcTrials(int patientId);
        
    /// <summary>
    /// Save medical report into database. Creates a log entry to store modifications.
    /// </summary>
    SaveActionResult UpdateMedicalReport(int sessionId, string medicalReport);

    Task<SaveActionResult> UpdateArtiQInfoAsync(int sessionId, string preQcgJsonResponse, string postQcgJsonResponse, string interpretationReport);
}
