using RenraLio.Interfaces;
using BradeRio;
using ValneviaUtilities.Visual;

namespace RenraLio.Services
{
    /// <summary>
    /// Next-gen service to draw trial chart content.
    /// </summary>
    public class TeeChartService : ValneviaChartService
    {
        /// <summary>
        /// Create TeeChart service to draw trial chart content.
        /// </summary>
        /// <param name="chart">Chart to draw.</param>
        /// <param name="chartType">Chart type.</param>
        /// <param name="colorLines">Dictionary of colors for each lid/trial to draw.</param>
        public TeeChartService(IChart chart, ChartType chartType, Session session, Dictionary<int, ColorWrapper> colorLines)
            : base(chart, chartType, session, colorLines)
        {
        }

        /// <summary>
        /// Set line color to provided line style identity on Chart.
        /// </summary>
        /// <param name="seriesIdentity">Line style identity.</param>
        /// <param name="colorLinesIndex">Index to read from dictionary 'ColorLines' to set on chart. (Last index in dictionary be chosen if out of range.)</param>
        protected override void SetLineColor(int seriesIdentity, int colorLinesIndex, TrialSpiro trial)
        {
            base.SetLineColor(seriesIdentity, colorLinesIndex, trial);
        }
    }
}
