/*
 * An agent record with a description, a flag and a dosage limit, linked to its spirometry trials.
 * The constructor leaves Trials null.
 */
using System;
using System.Collections.Generic;

namespace BradeRio
{
    [Serializable]
    public class BcAgent : BaseModel
    {
        public BcAgent()
        {

        }

        public string Description { get; set; }
        public bool IsMethacoline { get; set; }
        public float DosageLimit { get; set; }

        public virtual List<TrialSpiro> Trials { get; set; }
    }
}
