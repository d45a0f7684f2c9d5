/*
 * Data model for a risk factor's description and its links to patients.
 */
using System;
using System.Collections.Generic;

namespace BradeRio;

[Serializable]
public class RiskFactor : BaseModel
{
    public RiskFactor()
    {
    }

    public String Description { get; set; }

    /// <summary>
    /// Starts as an empty list so callers can add links without a null check.
    /// </summary>
    public virtual List<PatientRiskFactor> PatientRiskFactor { get; set; } = new List<PatientRiskFactor>();
}
