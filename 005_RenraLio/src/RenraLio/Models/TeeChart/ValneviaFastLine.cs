using Steema.TeeChart.WPF.Styles;

namespace RenraLio.Models.TeeChart
{
    /// <summary>
    /// TeeChart FastLine container use to store valnevia usage data.
    /// </summary>
    public class ValneviaFastLine : FastLine
    {
        /// <summary>
        /// Unique Trial identifier.
        /// </summary>
        public int TrialId { get; set; }
        public int SeriesTag { get; set; }
    }
}
