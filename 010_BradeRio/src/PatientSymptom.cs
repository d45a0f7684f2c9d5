/*
 * Join entity that links one patient to one symptom through foreign keys and navigation
 * properties.
 */
namespace BradeRio
{
    public class PatientSymptom : BaseModel
    {
        public int PatientId { get; set; }
        public virtual Patient Patient { get; set; }
        
        public int SymptomId { get; set; }
        public virtual Symptom Symptom { get; set; }
    }

}
