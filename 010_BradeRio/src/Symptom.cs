#nullable disable
using System;
using System.Collections.Generic;

namespace BradeRio
{
    /// <summary>
    /// Symptom class for VALNEVIA Oxi
    /// </summary>
    [Serializable]
    public class Symptom : BaseModel
    {
        public Symptom()
        {
        }

        #region Navigation properties


        /// <summary>
        ///     The patient's symptom(s) at this time
        /// </summary>
        public virtual List<PatientSymptom> PatientSymptom { get; set; } = new List<PatientSymptom>();


        #endregion


        #region Properties

        /// <summary>
        ///     Description
        /// </summary>
        public string Description { get; set; }

        #endregion
    }
}
