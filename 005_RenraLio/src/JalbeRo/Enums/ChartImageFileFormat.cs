namespace JalbeRo.Enums
{
  /// <summary>
  /// ChartImageFileFormat
  /// </summary>
  public enum ChartImageFileFormat
  {
    PNG,
    JPEG
  }
}
