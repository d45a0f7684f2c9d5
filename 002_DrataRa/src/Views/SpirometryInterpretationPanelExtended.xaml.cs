using System.Windows;
using System.Windows.Controls;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for SpirometryInterpretationPanelExtended.xaml
    /// </summary>
    public partial class SpirometryInterpretationPanelExtended : DesertUserControl
    {
        public SpirometryInterpretationPanelExtended()
        {
            InitializeComponent();
        }
    }
}
