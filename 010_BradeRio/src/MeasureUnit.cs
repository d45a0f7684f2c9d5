/*
 * Serializable measure unit with a description, default flag and unit type, referenced by
 * spirometry trials both as dosage and as concentration unit.
 */
using System;
using System.Collections.Generic;

namespace BradeRio
{
    [Serializable]
    public class MeasureUnit : BaseModel
    {
        public string Description { get; set; }
        public bool IsDefault { get; set; }
        public MeasureUnitType MeasureUnitType { get; set; }
        public virtual List<TrialSpiro> DosageTrials { get; set; }
        public virtual List<TrialSpiro> ConcentrationTrials { get; set; }
    }
}
