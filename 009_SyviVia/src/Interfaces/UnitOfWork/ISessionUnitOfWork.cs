using System.Collections.Generic;
using System.Threading.Tasks;
using SyviVia.Enums;
using SyviVia.Model;
using BradeRio;

using VeldaTia;

namespace SyviVia.Interfaces.UnitOfWork;
public interface ISessionUnitOfWork : IUnitOfWork
{
    /// <summary>
    /// Gets all sessions on the time period.
    /// </summary>
    /// <param name="filters">Filter data.</param>
    /// <returns>A collection of Session containing all sessions that fill the filter restrictions.</returns>
    Task<List<Session>> GetAllSessions(int page, int quantity, SearchFilter filters, OrderBy? orderBy);

    Task<Session> GetSessionFvc(int patientId);

    /// <summary>
    /// Recalculate all session interpretations and index.
    /// </summary>
    /// <param name="sessionId">Session Id for recalculation.</param>
    /// <param name="interpretationConfiguration">Interpretation configuration.</param>
    /// <param name="forcedBestTrialId">The run number used as Best (chosen by the user).</param>
    /// <param name="resetBestOrder">Resets the trial order changes done by the user.</param>
    /// <param name="saveAfter">Determines wherever session should be saved in database (true) or just returned (false).</param>
    Task<Session> RecalculateSessionInterpretation(int sessionId, VeldaTiaConfiguration interpretationConfiguration, int? forcedBestTrialId, bool resetBestOrder, bool saveAfter, bool fillSessionInfoFromPatient);

    /// <summary>
    /// Returns last results made by the patient
    /// </summary>
    /// <typeparam name="S">Type of session.</typeparam>
    /// <param name="patientId">Patient ID</param>
    /// <param name="quantity">Quantity of sessions to return</param>
    /// <returns>A collection containing the last results.</returns>
    Task<List<S>> GetLastResults<S>(int patientId, int quantity) where S : Session;

    /// <summary>
    /// Returns distinct list of doctor and technician names ordered by most used name.
    /// </summary>
    /// <returns></returns>
    Task<IEnumerable<string>> GetDoctorAndTechnician();

    Task<Session> GetLastSession(int patientId, SessionType? sessionType, bool getOtherPatientsSession);

    /// <summary>
    /// Update the medical report of a session in database
    /// </summary>
    /// <param name="sessionId">Session containing the medical report to be updated</param>
    /// <param name="medicalReport">The medical report to be updated</param>
    /// <returns></returns>
    SaveActionResult UpdateMedicalReport(int sessionId, string medicalReport);
}
