/*
 * Holds per-chart display options: the visibility of the bottom labels and of each border line
 * (all true by default), an optional left-axis min/max pair, whether the predicted area is shown,
 * and the chart type.
 */
using RenraLio;

namespace JalbeRo.Services
{
    public class ChartConfiguration
    {
        #region Axis
        public bool BottomLabelVisible { get; set; } = true;
        public bool BottomLineVisible { get; set; } = true;
        public bool TopLineVisible { get; set; } = true;
        public bool RightLineVisible { get; set; } = true;
        public bool LeftLineVisible { get; set; } = true;
        public (double min, double max)? LeftAxisExtremes { get; set; }

        #endregion Axis

        public bool ShowPredictedArea { get; set; }
        public ChartType ChartType { get; set; }

    }

}
