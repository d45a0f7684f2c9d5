/*
 * Oximetry curve sample that adds oxygen saturation, heart rate and motion and phase fields to the
 * base timestamp. The constructors chain, so the three-argument form sets the timestamp first and
 * then SpO2 and HeartRate. Every other field keeps its default of zero.
 */
using System;

namespace BradeRio
{
    [Serializable]
    public class CurvePointOxi : CurvePoint
    {
        public CurvePointOxi()
        { }

        public CurvePointOxi(DateTime timeStamp) : base(timeStamp)
        { }

        public CurvePointOxi(DateTime timeStamp, byte spO2, Int16 hr) : this(timeStamp)
        {
            SpO2 = spO2;
            HeartRate = hr;
        }
        #region Point Time Serie Properties
        public byte SpO2 { get; set; }
        public Int16 HeartRate { get; set; }
        public byte ArtefactPoint { get; set; }
        public byte SignalLevel { get; set; }
        public byte DesaturationPoint { get; set; }
        public double VMU { get; set; }
        public PositionCode Position { get; set; }
        public byte WalkStepIncrement { get; set; }
        public PhaseType PhaseType { get; set; }
        public Byte Oxygen { get; set; }
        #endregion
    }
}
