/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using DrataRa.ViewModels;

namespace DrataRa.Views;

public partial class MultiselectionTestPanel : DesertUserControl
{
    public MultiselectionTestPanel()
    {
        InitializeComponent();
    }
}
