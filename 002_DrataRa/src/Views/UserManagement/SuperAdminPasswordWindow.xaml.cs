// First start of the network version: the MySQL connection of the super administrator; OK closes it with true.
using System.Windows;

namespace DrataRa.Views.UserManagement;

public partial class SuperAdminPasswordWindow : Window
{
    public SuperAdminPasswordWindow()
    {
        InitializeComponent();
    }

    private void Ok_Click(object sender, RoutedEventArgs e) => DialogResult = true;

    private void Cancel_Click(object sender, RoutedEventArgs e) => DialogResult = false;
}
