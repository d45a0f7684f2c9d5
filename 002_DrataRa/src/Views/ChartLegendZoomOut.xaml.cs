/*
 * A second legend on the same base, whose markup adds zoom-in, close and drag borders.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for ChartLegendZoomOut.xaml
    /// </summary>
    public partial class ChartLegendZoomOut : BaseChartLegend
    {
        public ChartLegendZoomOut()
        {
            InitializeComponent();
        }
    }
}
