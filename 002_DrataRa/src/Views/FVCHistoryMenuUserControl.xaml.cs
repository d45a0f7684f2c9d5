/*
 * Code-behind for the FVC history menu; it only loads its XAML layout, so its bindings and
 * behaviour come from the markup.
 */
using System.Windows;
using System.Windows.Controls;
using DrataRa.Enums;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for FVCHistoryMenuUserControl.xaml
    /// </summary>
    public partial class FVCHistoryMenuUserControl : DesertUserControl
    {
        public FVCHistoryMenuUserControl()
        {
            InitializeComponent();
        }
    }
}
