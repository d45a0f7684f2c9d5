/*
 * Links one turbine, identified by SerialRFID, to a single calibration through CalibrationId.
 */
namespace BradeRio
{
    public class CalibrationTurbine : BaseModel
    {
        public CalibrationTurbine()
        {

        }

        public string SerialRFID { get; set; }
      


        public virtual Calibration Calibration {get; set;}
        public int CalibrationId {get; set;}

        
    }
}
