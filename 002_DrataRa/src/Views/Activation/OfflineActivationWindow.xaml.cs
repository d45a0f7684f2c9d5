// Window of the offline activation; with no offline activation service here it can only be closed, leaving the software not activated.
using System.Windows;

namespace DrataRa.Views.Activation;

public partial class OfflineActivationWindow : Window
{
    public OfflineActivationWindow()
    {
        InitializeComponent();
    }

    private void Close_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
    }
}
