/*
 * Maps the chart image file format enum to the WinForms charting library's ChartImageFormat, so
 * callers can save charts as JPEG or PNG.
 */
using System.Windows.Forms.DataVisualization.Charting;
namespace JalbeRo.Enums
{
    internal static class ChartImageFileFormatExtensions
    {
        internal static ChartImageFormat ToWinFormFormat(this ChartImageFileFormat fileFormat) 
        {
            // Any value besides JPEG or PNG throws SwitchExpressionException carrying the value.
            return fileFormat switch
            {
                ChartImageFileFormat.JPEG => ChartImageFormat.Jpeg,
                ChartImageFileFormat.PNG => ChartImageFormat.Png,
                _ => throw new System.Runtime.CompilerServices.SwitchExpressionException(fileFormat)
            };
        }
    }
}
