/*
 * Serializable phase entity mapped to the OxiPhases table, with a description, default flag, color
 * and optional phase type, linked to trials through TrialOxiPhase entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace BradeRio
{
    [Serializable]
    [Table("OxiPhases")]
    public class OxiPhase : BaseModel
    {
        public String Description { get; set; }
        public bool IsDefault { get; set; }
        public String Color { get; set; }
        public PhaseType? PhaseType { get; set; }
        public virtual List<TrialOxiPhase> TrialPhases { get; set; }
    }
}
