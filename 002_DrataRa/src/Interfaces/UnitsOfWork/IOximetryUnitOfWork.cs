using SyviVia.Enums;
using SyviVia.Interfaces;
using SyviVia.Model;
using BradeRio;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DrataRa.Interfaces.UnitsOfWork;

public interface IOximetryUnitOfWork : IBaseDesertUnitOfWork
{
    Task<List<SessionOxi>> GetSessions(int patientId);

    List<SessionOxi> GetOxiSessionsByPatientId(int id);

    Task<Session> SessionWithPatientDataUpdated(int sessionId);

    Task<int> SaveNotes(int sessionId, string notes);

    Task<int> SaveConditions(int sessionId, string conditions);

    /// <summary>
    ///     It finds the trial and changes the property in the PropertyName string
    /// </summary>
    /// <param name="trialOxiId">trial id</param>
    /// <param name="value">Value we want to save</param>
    /// <param name="nameProperty">Name of the property we want to change</param>
    /// <returns>Id of Changed Trial</returns>
    Task<int> SavePropertyTrial(int trialOxiId, object value, string nameProperty);

    Task<SaveActionResult> SaveNewSession(Session session, bool writeLog = true, LogAction? category = LogAction.Session_Created);

    /// <summary>
    ///     Delete existing curvePoints and save all the provided ones in their place
    /// </summary>
    /// <param name="trialOxiId">trial id</param>
    /// <param name="newCurvePointsOxi">new table of curve points</param>
    /// <returns>Id of Changed Trial</returns>
    Task<int> UpdateCurvePoints(int trialOxiId, List<CurvePointOxi> newCurvePointsOxi);

    SessionOxi GetByIdNoTracked(int id);

    /// <summary>
    ///     Get by id without tracking
    /// </summary>
    /// <param name="trialOxiId">trial id</param>
    /// <returns>Value of trial found</returns>
    Task<TrialOxi> GetOxiTrialByIdNoTrackAsync(int trialOxiId);

    Task<TrialOxi> SubstitutePhasesArtifactsAndO2StepsInOxyTrialByIdAsync(TrialOxi trialOxi);
}
