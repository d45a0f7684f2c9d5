/*
 * Stores one device calibration: environment readings, error percentages and measured values for
 * three flow ranges. Curve points are kept compressed and decoded lazily. Derived members give
 * errors relative to the former device, temperature in Fahrenheit, and range values corrected by
 * the former error.
 */
using System.Collections.Generic;

namespace BradeRio
{
    public class Calibration : BaseModel
    {
        public Calibration()
        {
            // Barometric pressure defaults to 760 until something overwrites it.
            BarometricPressureMmhg = 760d;
        }
        public virtual DeviceInfo Device { get; set; }
        public int? DeviceId { get; set; }
        public virtual CalibrationTurbine CalibrationTurbine {get; set;}
        public System.DateTime DateAndTime { get; set; }
        public CalibrationOutcome Outcome { get; set; }
        public TurbineType TurbineType { get; set; }
        public int TempCelsius { get; set; }
        public int Humidity { get; set; }
        public float FormerDeviceExpirationError { get; set; }
        public float FormerDeviceInspirationError { get; set; }
        public float ExpirationError { get; set; }
        public float InspirationError { get; set; }
        public int SyringeVolume { get; set; }
        public double SlowFvc_L { get; set; }
        public double MediumFvc_L { get; set; }
        public double FastFvc_L { get; set; }
        public double SlowPef_Ls { get; set; }
        public double MediumPef_Ls { get; set; }
        public double FastPef_Ls { get; set; }
        public double FastPif_Ls { get; set; }
        public double SlowPif_Ls { get; set; }
        public double MediumPif_Ls { get; set; }
        public double SlowFivc_L { get; set; }
        public double MediumFivc_L { get; set; }
        public double FastFivc_L { get; set; }
        public string Technician { get; set; }
        public CalibrationMode CalibrationMode { get; set; }
        public double BarometricPressureMmhg { get; set; }
        
        /// <summary>
        /// This cache stays null until CurvePoints is first read.
        /// </summary>
        private IEnumerable<CurvePoint> _curvePoints;
        public virtual IEnumerable<CurvePoint> CurvePoints 
        { 
            get
            { 
                // Points are decoded only once. Changes made afterwards to CurvePointsCompressed
                // or DateAndTime do not reach the cached sequence.
                if (_curvePoints == null)
                {            
                    //We use the calibration dateTime for uncompress epoch points, to preserve relative timestamps
                    _curvePoints = CurvePointsUtility.DecompressCurvePoints(CurvePointsCompressed, DateAndTime, null);
                }

                return _curvePoints;
            }
        }

        public byte[] CurvePointsCompressed { get; set; }

        /// <summary>
        /// Example: ExpirationError 2.5 with FormerDeviceExpirationError 1.0 gives 1.5.
        /// </summary>
        public double RelativeExpirationError => ExpirationError - FormerDeviceExpirationError;

        public double RelativeInspirationError => InspirationError - FormerDeviceInspirationError;

        public int TempFahrenheit
        {
            // The product is truncated before 32 is added. For example, 37 °C gives 66.6,
            // truncated to 66, plus 32 equals 98.
            get { return (int)(1.8 * TempCelsius) + 32; }
        }

        public bool AreAdditionalCalibrationInfoManaged { get; set; }

        public double GetRelativeValue(CalibrationRange range, ParameterCode code)
        {
            // The former error is a percentage turned into a volume offset of the opposite sign.
            // Example: SyringeVolume 3 with error 2 gives -0.06, so a SlowFvc_L of 2.9 is returned
            // as 2.84.
            var expirationRelative = -this.SyringeVolume * (this.FormerDeviceExpirationError / 100.00);
            var inspirationRelative = -this.SyringeVolume * (this.FormerDeviceInspirationError / 100.00);
            // Only FVC and FIVC are handled. The break after each inner switch leads to the throw
            // below, as does any other parameter code.
            switch (code)
            {
                case ParameterCode.FVC:
                    switch (range)
                    {
                        case CalibrationRange.Slow: return this.SlowFvc_L + expirationRelative;
                        case CalibrationRange.Medium: return this.MediumFvc_L + expirationRelative;
                        case CalibrationRange.Fast: return this.FastFvc_L + expirationRelative;
                    }
                    break;
                case ParameterCode.FIVC:
                    switch (range)
                    {
                        case CalibrationRange.Slow: return this.SlowFivc_L + inspirationRelative;
                        case CalibrationRange.Medium: return this.MediumFivc_L + inspirationRelative;
                        case CalibrationRange.Fast: return this.FastFivc_L + inspirationRelative;
                    }
                    break;   
            }

            throw new System.ArgumentException("Wrong parameter code or calibration range!");
        }
    }
}
