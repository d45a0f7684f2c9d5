/*
 * Group entity with a description, linked to patients through PatientGroup entries.
 */
using System.Collections.Generic;

namespace BradeRio
{
    public class Group : BaseModel
    {
        public string Description { get; set; }
        public virtual List<PatientGroup> PatientGroup { get; set; } = new List<PatientGroup>();
    }
}
