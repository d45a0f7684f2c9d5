/*
 * Code-behind whose constructor only loads the XAML layout; behaviour comes from
 * DesertUserControl.
 */
namespace DrataRa.Views
{
    public partial class TrialTutorPopup : DesertUserControl
    {
        public TrialTutorPopup()
        {
            InitializeComponent();
        }
    }
}
