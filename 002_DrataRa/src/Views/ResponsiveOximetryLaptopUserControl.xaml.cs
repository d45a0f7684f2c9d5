/*
 * Code-behind for the laptop layout of the responsive oximetry view: once InitializeComponent has
 * created its elements, it assigns the same seven inherited Var members as the desktop layout, so
 * the base class holds this layout's controls.
 */
using System.Windows;

namespace DrataRa.Views
{
    using JalbeRo.Views;

    /// <summary>
    /// Interaction logic for ResponsiveOximetryLaptopUserControl.xaml
    /// </summary>
    public partial class ResponsiveOximetryLaptopUserControl : ResponsiveOximetryUserControl
    {
        
        public ResponsiveOximetryLaptopUserControl() : base()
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
