using System.Windows;
using System.Windows.Controls;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for WorklistMenuUserControl.xaml
    /// </summary>
    public partial class WorklistMenuUserControl : DesertUserControl
    {
        public WorklistMenuUserControl()
        {
            InitializeComponent();
        }
    }
}
