/*
 * Chart legend whose behaviour comes wholly from BaseChartLegend; the constructor only loads its
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for ChartLegend.xaml
    /// </summary>
    public partial class ChartLegend : BaseChartLegend
    {
        public ChartLegend()
        {
            InitializeComponent();
        }
    }
}
