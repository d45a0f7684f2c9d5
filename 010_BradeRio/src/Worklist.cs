using BradeRio.Models.Base;
using System;
using System.Collections.Generic;

namespace BradeRio;

/// <summary>
/// Worklist class for VALNEVIA Settings
/// </summary>
public class Worklist : BaseInteroperableModel
{
    #region Properties

    /// <summary>
    /// Worklist name
    /// </summary>
    public string Name { get; set; } = "";


    /// <summary>
    /// Worklist expiration date
    /// </summary>
    public DateTime? ExpirationDate { get; set; }


    /// <summary>
    /// Worklist list of patients
    /// </summary>
    public virtual List<WorklistPatients> PatientList { get; set; } = [];


    /// <summary>
    /// Technology that originate the Worklist: DColetor or SmartValnevia
    /// </summary>
    public WorklistOrigin Origin { get; set; }

    #endregion
}




/// <summary>
/// WorklistPatients class for VALNEVIA Patient
/// </summary>
public class WorklistPatients : BaseInteroperableModel
{
    #region Properties

    /// <summary>
    /// Worklist patient's order
    /// </summary>
    public int Order { get; set; }

    #endregion


    #region foreign keys

    public virtual Worklist Worklist { get; set; }
    public virtual Patient Patient { get; set; }

    #endregion
}
