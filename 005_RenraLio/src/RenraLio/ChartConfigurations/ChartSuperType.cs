/*
 * Internal enum that separates linear charts from bar charts.
 */
namespace RenraLio.ChartConfigurations
{
  internal enum ChartSuperType
  {
    LINEAR_CHART,
    BAR_CHART
  }
}
