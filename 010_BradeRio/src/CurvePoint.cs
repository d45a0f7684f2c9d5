/*
 * Base time-series sample holding only a timestamp. The parameterless constructor leaves TimeStamp
 * at DateTime's default value.
 */
using System;

namespace BradeRio
{
    [Serializable]
    public class CurvePoint
    {
        #region Constructors
        public CurvePoint()
        { }
        public CurvePoint(DateTime pointTimestamp)
        {
            TimeStamp = pointTimestamp;
        }
        #endregion

        #region Properties
        public DateTime TimeStamp { get; set; }
        #endregion
    }
}
