/*
 * Contract for risk factors: listing, adding by name, updating and finding them.
 */
using System.Collections.Generic;
using SyviVia.Interfaces;
using BradeRio;

namespace DrataRa.Interfaces.UnitsOfWork;

public interface IRiskFactorsUnitOfWork : IBaseDesertUnitOfWork, IUnitOfWork
{
    List<RiskFactor> GetAllRiskFactors();

    RiskFactor AddRiskFactor(string riskName);

    bool UpdateRiskFactor(RiskFactor riskFactor);

    RiskFactor FindRiskFactor(RiskFactor riskFactor);

    /// <summary>
    /// Takes a risk id with the description, so a check can leave out the risk being edited.
    /// </summary>
    bool DescriptionRiskAlreadyExists(int riskId, string description);
}
