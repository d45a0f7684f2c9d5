using System.Windows;
using System.Windows.Controls;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for SlaveModeBox.xaml
    /// </summary>
    public partial class SlaveModeBox : DesertUserControl
    {
        public SlaveModeBox()
        {

            InitializeComponent();
        }
    }
}
