// Popup of the device menu's archive export: saving the device archive to a file (DataContext: the view model that
// does the export, set by whoever shows it).
using DrataRa.Views;

namespace DrataRa.Popups;

public partial class SaveFileValneviaXPopup : DesertUserControl
{
    public SaveFileValneviaXPopup()
    {
        InitializeComponent();
    }
}
