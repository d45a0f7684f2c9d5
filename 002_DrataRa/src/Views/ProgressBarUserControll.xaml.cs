/*
 * Code-behind whose constructor only loads the XAML layout; everything else is inherited from
 * DesertUserControl.
 */
namespace DrataRa.Views
{
    public partial class ProgressBarUserControll : DesertUserControl
    {
        public ProgressBarUserControll()
        {
            InitializeComponent();
        }
    }
}
