/*
 * Holds HrCurvePointSpiro items in a list initialised empty rather than null.
 */
namespace AlvaRo.Models
{
    using System.Collections.Generic;
    using global::AlvaRo;
    using global::BradeRio;

    internal class CompleteHrPointsDownloadResult
    {
        public List<HrCurvePointSpiro> Points { get; set; } = new List<HrCurvePointSpiro>();
    }
}
