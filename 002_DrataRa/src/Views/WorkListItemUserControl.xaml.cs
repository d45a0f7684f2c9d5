/*
 * Code-behind for a WPF user control whose constructor only builds its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for WorkListItemUserControl.xaml
    /// </summary>
    public partial class WorkListItemUserControl : DesertUserControl
    {
        public WorkListItemUserControl()
        {
            // Loads the paired XAML markup; without this call the control shows nothing.
            InitializeComponent();
        }
    }
}
