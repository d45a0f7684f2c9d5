// Window asking for a password: each change goes to OnChangePassword; the view model closes it through CloseWindow.
using System.Windows;

namespace DrataRa.Views;

public partial class PasswordRequestWindow : Window
{
    public PasswordRequestWindow()
    {
        InitializeComponent();
    }

    public event Action<string> OnChangePassword;

    public void CloseWindow() => Close();

    private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
    {
        OnChangePassword?.Invoke(passwordBox.Password);
    }
}
