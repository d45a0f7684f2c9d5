/*
 * Shows the forgotten-password window, bound to a new view model that closes it by raising
 * OnClose. Clicking the program id copies its text to the clipboard after a 300 ms pause.
 */
using System.Windows;
using System.Windows.Input;
using System.Threading;
using DrataRa.ViewModels.Login;
using DrataRa.Properties;

namespace DrataRa.Views.Login;

public partial class LoginForgottenPassword : Window
{
    public LoginForgottenPassword()
    {
        InitializeComponent();
        LoginForgottenViewModel viewModel = new();
        viewModel.OnClose += () => Close(); 
        DataContext = viewModel;
    }
    private void CopyToClipboard_MouseUp(object sender, MouseButtonEventArgs e)
    {
        Thread.Sleep(300);
        Clipboard.SetText(txtProgramId.Text);
    }

}
