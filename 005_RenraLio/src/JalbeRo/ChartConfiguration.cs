/*
 * Holds chart settings: a chart type and whether the predicted area is shown, off by default.
 */
using RenraLio;

namespace JalbeRo
{
    public class ChartConfiguration
    {
        public bool ShowPredictedArea { get; set; } = false;
        public ChartType ChartType { get; set; }
    }
}
