using System.Windows;
using System.Windows.Controls;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for TestMenuUserControl.xaml
    /// </summary>
    public partial class TestMenuUserControl : DesertUserControl
    {
        public TestMenuUserControl()
        {
            InitializeComponent();
        }
    }
}
