// Base of the chart legends (ChartLegend, ChartLegendZoomIn, ChartLegendZoomOut); each legend's markup holds its own parts.
namespace DrataRa.Views;

public class BaseChartLegend : DesertUserControl
{
}
