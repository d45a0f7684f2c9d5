// Help for the super administrator of the network version, shown as a popup.
using System.Windows;
using DrataRa.Services;

namespace DrataRa.Views;

public partial class SuperAdminHelpWindow : DesertUserControl
{
    public SuperAdminHelpWindow()
    {
        InitializeComponent();
    }

    private void Close_Click(object sender, RoutedEventArgs e) => PopupUtility.ClosePopup(false);
}
