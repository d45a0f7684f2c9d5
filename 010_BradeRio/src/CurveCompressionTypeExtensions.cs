
namespace BradeRio
{
    /// <summary>
    ///     provides methods for conversion of curve compression types: FVC, VC and MVV
    /// </summary>
    public static class CurveCompressionTypeExtensions
    {
        public static TrialTypeCode GetTrialType(this CurveCompressionType curveCompressionType)
        {
            return curveCompressionType switch
            {
                CurveCompressionType.FVC => TrialTypeCode.FVC,
                CurveCompressionType.VC => TrialTypeCode.VC,
                CurveCompressionType.MVV => TrialTypeCode.MVV,
                CurveCompressionType.Oximetry => TrialTypeCode.Oximetry,

                // Not applicable:
                _ => TrialTypeCode.FVC,
            };
        }
    }
}
