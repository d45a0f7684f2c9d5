/*
 * Holds one curve point as flow, volume and time; the constructor copies its arguments into
 * matching settable properties.
 */
namespace BradeRio
{
    public class HrCurvePointSpiro
    {
        public HrCurvePointSpiro(double FlowLs, double VolumeL, double TimeS)
        {
            Flow_Ls = FlowLs;
            Volume_L = VolumeL;
            Time_s = TimeS;
        }
        public double Flow_Ls { get; set; }

        public double Volume_L { get; set; }

        public double Time_s { get; set; }
    }
}
