#nullable disable
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace BradeRio;
/// <summary>
/// TrialOxi class for VALNEVIA Oxi
/// </summary>
[Serializable]
public class TrialOxi : Trial
{
    public TrialOxi() { }

    private readonly List<CurvePoint> _curvePoints = new();

    #region Navigation properties
    public SessionOxi SessionOxi => Session as SessionOxi;

    public virtual List<CurvePoint> PlethismographicCurve => _curvePoints;
    #endregion

    /// <summary>
    /// Add point in plethysmographic curve
    /// </summary>
    /// <param name="curvePoint"></param>
    public void AddPlethismographicCurvePoint(CurvePoint curvePoint)
    {
        PlethismographicCurve.Add(curvePoint);
    }

    #region Properties

    /// <summary>
    /// Step time in seconds
    /// </summary>
    public byte TimeStep_sec { get; set; }


    public TimeSpan Duration { get; set; }
    public TimeSpan AnalysisTime { get; set; }


    public int TotalPoints { get; set; }
    public int Analysis_Points { get; set; }


    /// <summary>
    /// Walking distance
    /// </summary>
    public int Distance { get; set; }


    /// <summary>
    /// DyspneaStart
    /// </summary>
    public int DyspneaStart { get; set; }


    /// <summary>
    /// DyspneaEnd
    /// </summary>
    public int DyspneaEnd { get; set; }


    /// <summary>
    /// FatigueStart
    /// </summary>
    public int FatigueStart { get; set; }


    /// <summary>
    /// FatigueEnd
    /// </summary>
    public int FatigueEnd { get; set; }


    /// <summary>
    /// Minimum value of BloodPressure at the begining
    /// </summary>
    public int BloodPress_MIN_ini { get; set; }


    /// <summary>
    /// Minimum value of BloodPressure at the end
    /// </summary>
    public int BloodPress_MIN_end { get; set; }


    /// <summary>
    /// Maximum value of BloodPressure at the begining
    /// </summary>
    public int BloodPress_MAX_ini { get; set; }


    /// <summary>
    /// Maximum value of BloodPressure at the end
    /// </summary>
    public int BloodPress_MAX_end { get; set; }


    /// <summary>
    /// Calculated distance
    /// </summary>
    public int EstimatedDistance { get; set; }


    /// <summary>
    /// Oxygen level in l/min
    /// </summary>
    public int Oxygen { get; set; }


    /// <summary>
    /// Phases of trials
    /// </summary>
    public virtual List<TrialOxiO2Step> O2Steps { get; set; }

    /// <summary>
    /// Phases of trials
    /// </summary>
    public virtual List<TrialOxiPhase> Phases { get; set; }


    /// <summary>
    /// List of artifacts
    /// </summary>
    public virtual List<TrialOxiArtifact> Artifacts { get; set; }

    #endregion
}


/// <summary>
/// TrialOxiArtifact class for VALNEVIA
/// </summary>
[Serializable]
[Table("TrialOxiArtifacts")]
public class TrialOxiArtifact : BaseModel
{ 
    #region Properties

    /// <summary>
    /// Artifact
    /// </summary>
    public string Description { get; set; }


    /// <summary>
    /// Start time
    /// </summary>
    public DateTime StartTime { get; set; }


    /// <summary>
    /// End time
    /// </summary>
    public DateTime EndTime { get; set; }


    #endregion

    #region foreign keys
    public virtual TrialOxi Trial { get; set; }
    public int TrialId { get; set; }
    #endregion
}


/// <summary>
/// TrialOxiO2Step class for VALNEVIA Oxi
/// </summary>
[Serializable]
[Table("TrialOxiO2Steps")]
public class TrialOxiO2Step : BaseModel
{
    #region Properties

    /// <summary>
    /// Description
    /// </summary>
    public string Description { get; set; }


    /// <summary>
    /// Start time
    /// </summary>
    public DateTime StartTime { get; set; }


    /// <summary>
    /// End time
    /// </summary>
    public DateTime EndTime { get; set; }


    /// <summary>
    /// Oxygen phase type
    /// </summary>
    public OxygenPhaseType OxygenPhaseType { get; set; }


    /// <summary>
    /// Amount
    /// </summary>
    public float Amount { get; set; }


    #endregion


    #region foreign keys

    public virtual TrialOxi Trial { get; set; }
    public int TrialId { get; set; }

    #endregion
}


/// <summary>
/// TrialPhase class for VALNEVIA
/// </summary>
[Serializable]
[Table("TrialOxiPhases")]
public class TrialOxiPhase : BaseModel
{ 
    #region Properties

    /// <summary>
    /// Start time
    /// </summary>
    public DateTime StartTime { get; set; }


    /// <summary>
    /// End time
    /// </summary>
    public DateTime EndTime { get; set; }

    #endregion

    #region foreign keys
    public virtual TrialOxi Trial { get; set; }
    public int TrialId { get; set; }

    public virtual OxiPhase OxiPhase { get; set; }
    public int OxiPhaseId { get; set; }
    #endregion
}
