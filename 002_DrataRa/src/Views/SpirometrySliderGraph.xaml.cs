using System.Windows;
using System.Windows.Controls;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for SpirometrySliderGraph.xaml
    /// </summary>
    public partial class SpirometrySliderGraph : DesertUserControl
    {
        public SpirometrySliderGraph()
        {
            InitializeComponent();
        }
    }
}
