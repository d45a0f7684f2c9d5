namespace RenraLio
{
    /// <summary>
    /// Kind of series the chart services add to a chart.
    /// </summary>
    public enum ChartSeriesType
    {
        Line
    }
}
