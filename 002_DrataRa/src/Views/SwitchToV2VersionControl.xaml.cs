/*
 * Code-behind that only builds the view and binds it to a new SwitchToV2VersionViewModel.
 */
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    public partial class SwitchToV2VersionControl : DesertUserControl
    {
        public SwitchToV2VersionControl()
        {
            InitializeComponent();
            DataContext = new SwitchToV2VersionViewModel();
        }
    }
}
