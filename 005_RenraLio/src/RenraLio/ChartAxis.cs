namespace RenraLio
{
  /// <summary>
  /// Enum that describes the axis of a Chart.
  /// </summary>
  public enum ChartAxis
  {
    AXIS_X,
    AXIS_Y
  }
}
