/*
 * Code-behind for the desktop layout of the responsive oximetry view: after InitializeComponent
 * creates the XAML elements, it hands the route control, three bar borders and three bar charts to
 * the inherited Var members, which must therefore be assigned after that call.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrataRa.Views
{
    using JalbeRo.Views;
    
    /// <summary>
    /// Interaction logic for ResponsiveOximetryDesktopUserControl.xaml
    /// </summary>
    public partial class ResponsiveOximetryDesktopUserControl : ResponsiveOximetryUserControl
    {
        public ResponsiveOximetryDesktopUserControl() : base()
        {
            InitializeComponent();

            OxiRoutesVar            = OxiRoutes;
            OxiBarBorderVar         = OxiBarBorder;
            BmpBarBorderVar         = BmpBarBorder;
            DesaturationBarBorderVar= DesaturationBarBorder;

            OxiBarChartVar          = OxiBarChart;
            BpmBarChartVar          = BpmBarChart;
            DesaturationBarChartVar = DesaturationBarChart;
        }
    }
}
