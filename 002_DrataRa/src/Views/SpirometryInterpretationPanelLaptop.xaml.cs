using System.Windows;
using System.Windows.Controls;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for SpirometryInterpretationPanelLaptop.xaml
    /// </summary>
    public partial class SpirometryInterpretationPanelLaptop : DesertUserControl
    {
        public SpirometryInterpretationPanelLaptop()
        {
            InitializeComponent();
        }
    }
}
