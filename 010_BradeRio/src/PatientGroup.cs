/*
 * Join entity that links one patient to one group through foreign keys and navigation properties.
 */
namespace BradeRio
{
    public class PatientGroup : BaseModel
    {
        public int PatientId { get; set; }
        public virtual Patient Patient { get; set; }
        
        public int GroupId { get; set; }
        public virtual Group Group { get; set; }
    }

}
