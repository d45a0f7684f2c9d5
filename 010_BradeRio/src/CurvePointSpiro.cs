using System;

namespace BradeRio
{
    [Serializable]
    public class CurvePointSpiro : CurvePoint
    {
        #region Constructors
        public CurvePointSpiro()
        { }
        public CurvePointSpiro(double FlowLs, double VolumeL, DateTime timeStamp)
            : base(timeStamp)
        {
            Flow_Ls = FlowLs;
            Volume_L = VolumeL;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Flow data point, this is in liter per second.
        /// </summary>		
        public double Flow_Ls { get; set; }

        /// <summary>
        /// Volume data point, this is in liter.
        /// </summary>		
        public double Volume_L { set; get; }
        #endregion
    }
}
