/*
 * Join entity that links one patient to one risk factor through foreign keys and navigation
 * properties.
 */
namespace BradeRio
{
    public class PatientRiskFactor : BaseModel
    {
        public int PatientId { get; set; }
        public virtual Patient Patient { get; set; }
        
        public int RiskFactorId { get; set; }
        public virtual RiskFactor RiskFactor { get; set; }
    }
}
