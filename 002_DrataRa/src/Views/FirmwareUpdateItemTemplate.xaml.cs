/*
 * WPF control code-behind whose constructor only loads the layout declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrataRa.Views
{
    public partial class FirmwareUpdateItemTemplate : UserControl
    {
        public FirmwareUpdateItemTemplate()
        {
            this.InitializeComponent();
        }
        
    }
}
