using GaltaTia.Models;
using BradeRio;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GaltaTia.Interfaces
{
    /// <summary>
    /// Send Spirometry Session results to a provider via a standard
    /// </summary>
    public interface ITestResultSender
    {
        /// <summary>
        /// Send all parameters present in the Session object given
        /// </summary>
        /// <param name="session">spirometry session to send</param>
        /// <returns>list with InteroperabilityResult objects</returns>
        Task<List<InteroperabilityResult<Parameter>>> SendSessionResults(Session session);

        /// <summary>
        /// Send all parameters present in the spirometry session file
        /// </summary>
        /// <param name="filePath">file path of the spirometry session to send</param>
        /// <param name="patientId">id of the patient linked to the spirometry session</param>
        /// <returns>InteroperabilityResult with an integer value</returns>
        Task<InteroperabilityResult<int>> SendSessionResults(string filePath, string patientId);
    }
}
