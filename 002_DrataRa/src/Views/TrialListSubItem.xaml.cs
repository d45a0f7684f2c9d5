/*
 * Control code-behind whose constructor only loads the layout declared in its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
namespace DrataRa.Views
{
    public partial class TrialListSubItem : DesertUserControl
    {
        public TrialListSubItem()
        {
            this.InitializeComponent();

        }

    }
}
