// Sign-in to the network version (DataContext: ValneviaSpiroNetCredentialsViewModel); closes with the outcome of the check.
using System.Windows;
using DrataRa.ViewModels.UserManagement;

namespace DrataRa.Views.UserManagement;

public partial class ValneviaSpiroNetUserCredentialsWindow : Window
{
    public ValneviaSpiroNetUserCredentialsWindow()
    {
        InitializeComponent();
        var viewModel = new ValneviaSpiroNetCredentialsViewModel();
        viewModel.OnClosingView += result => DialogResult = result;
        DataContext = viewModel;
    }

    private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
    {
        ((ValneviaSpiroNetCredentialsViewModel)DataContext).NetPassword = passwordBox.Password;
    }
}
