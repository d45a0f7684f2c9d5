/*
 * Declares the spirometry data contract on IBaseDesertUnitOfWork: loading or creating a session
 * view model for a patient and trial type, converting a stored session to a view model, saving one
 * trial column, and recomputing a session's interpretation. The two spiro-session lookups return
 * synchronously; the other calls are asynchronous.
 */
using SyviVia.Interfaces;
using BradeRio;
using System.Collections.Generic;
using System.Threading.Tasks;
using DrataRa.ViewModels;

namespace DrataRa.Interfaces.UnitsOfWork
{
    public interface ISpirometryUnitOfWork : IBaseDesertUnitOfWork
    {
        Task<SpirometryViewModel> GetLastOrNewSpirometryViewModel(int patientId, TrialTypeCode trialType, bool createNewSession, bool createIfNotAvailable);
        Task<SpirometryViewModel> ConvertToViewModel(int sessionId, TrialTypeCode trialType);
        Task<bool> UpdateTrial(TrialColumnViewModel viewModel);
        /// <summary>
        /// Only sessionId and overrideSessionPredicted are required; by default the result is saved
        /// and height is taken from patient details.
        /// </summary>
        Task<Session> RecalculateSessionInterpretation(
            int sessionId,
            bool overrideSessionPredicted,
            int? forcedBestTrialId = null,
            bool resetBestOrder = false,
            bool saveIntoDatabase = true,
            bool fillSessionInfoFromPatient = false,
            TrialTypeCode trialTypeToReset = TrialTypeCode.NOT_DEFINE,
            bool shouldTakeHeightFromPatientDetails = true);
        List<SessionSpiro> GetSpiroSessionsByPatientId(int id);
        SessionSpiro GetCompleteSessionSpiroById(int id);
        Task<PostStep?> GetBronchodilatorAsync(int postStepId);
    }
}
