#nullable disable
using System;
using System.Collections.Generic;

namespace BradeRio
{
    /// <summary>
    /// TrialOrigin class for VALNEVIA
    /// </summary>
    [Serializable]
    public class TrialOrigin : BaseModel
    {

        public TrialOrigin() { }

        #region Navigation properties
        public virtual IList<Trial> Trials { get; set; }
        #endregion

        #region Properties

        /// <summary>
        /// The date the trial has been imported 
        /// </summary>
        public DateTime? ImportDateAndTime { get; set; }


        /// <summary>
        /// Trial origin type: local, uploaded from smartValnevia or imported from external sources
        /// </summary>
        public OriginType OriginType { get; set; }


        #endregion
    }
}
