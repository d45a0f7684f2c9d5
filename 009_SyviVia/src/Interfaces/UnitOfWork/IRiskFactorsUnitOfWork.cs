using SyviVia.Enums;
using SyviVia.Model;
using BradeRio;
using System.Collections.Generic;

namespace SyviVia.Interfaces.UnitOfWork
{
    public interface IRiskFactorsUnitOfWork : IUnitOfWork
    {
        /// <summary>
        /// Returns all patient risk factors.
        /// </summary>
        /// <returns>A collection of RiskFactor containing all patient risk factors.</returns>
        List<RiskFactor> GetAllRiskFactors();

        /// <summary>
        /// Create a new risk factor.
        /// </summary>
        /// <param name="riskName">Risk factor descriptrion.</param>
        /// <returns>An status code indicating wherever the save was success (code 0) or otherwise</returns>
        SaveActionResult NewRiskFactor(string riskName, bool writeLog = true, LogAction? action = null);

        /// <summary>
        /// Deletes a risk factor.
        /// </summary>
        /// <param name="riskFactor">The risk factor to delete.</param>
        /// <returns>True to success; false otherwise.</returns>
        bool DeleteRiskFactor(RiskFactor riskFactor);

        /// <summary>
        /// Update risk factor description.
        /// </summary>
        /// <param name="riskFactor">Risk factor to be updated.</param>
        /// <returns>True to success; false otherwise.</returns>
        bool UpdateRiskFactor(RiskFactor riskFactor);

        RiskFactor FindRiskFactor(RiskFactor riskFactor);
    }
}
