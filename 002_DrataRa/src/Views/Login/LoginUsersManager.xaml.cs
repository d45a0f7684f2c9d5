/*
 * Login window for choosing a user and entering a password, bound to a LoginUsersManagerViewModel
 * supplied by the caller. On load it copies the main window's size and title when a main window
 * exists. CloseFromViewModel and SetPasswordFocus are public, so other code can close the window
 * with a result or flag a wrong password. Enter in the unmasked box runs the view model's
 * EntryCommand with SelectedCommandParameter. The hint link shows the selected user's hint, and
 * for super users only it offers a reset that raises OnForgottenPassword.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DrataRa.ViewModels.Login;
using System;
using DrataRa.Properties;
using SyviVia.AdditionalModels;

namespace DrataRa.Views.Login;

public partial class LoginUsersManager : Window
{
    public LoginUsersManager(LoginUsersManagerViewModel vm, Action<User> forgottenPassword)
    {
        InitializeComponent();
        DataContext = vm;
        Owner = Application.Current.MainWindow;
        // The caller's handler is attached to OnForgottenPassword, which
        // PasswordHint_MouseLeftButtonUp raises after a confirmed reset.
        OnForgottenPassword += forgottenPassword;
        Loaded += (a, b) => {
            // Without a main window, the size and title set in XAML stay in place.
            if (Application.Current.MainWindow == null) return;
            Height = Application.Current.MainWindow.Height;
            Width = Application.Current.MainWindow.Width;
            Title = Application.Current.MainWindow.Title;
        };
    }

    /// <summary>
    /// Holds the value passed to EntryCommand when Enter is pressed; being a dependency property,
    /// it can be set by binding.
    /// </summary>
    public static readonly DependencyProperty SelectedCommandParameterProperty = DependencyProperty.Register(nameof(SelectedCommandParameter), typeof(object), typeof(LoginUsersManager));
    public object SelectedCommandParameter
    {
        get => GetValue(SelectedCommandParameterProperty);
        set => SetValue(SelectedCommandParameterProperty, value);
    }

    public void CloseFromViewModel(bool result)
    {
        DialogResult = result;
        Close();
    }

    #region PasswordField
    public void SetPasswordFocus()
    {
        MessageBox.Show(ConfigResources.WrongPassword, AppResources._AppName);
        PasswordHidden.SelectAll();
        PasswordHidden.Focus();
    }

    private void ShowPassword_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        ShowPasswordFunction();
    }

    private void ShowPassword_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        HidePasswordFunction();
    }

    private void ShowPassword_MouseLeave(object sender, MouseEventArgs e)
    {
        HidePasswordFunction();
    }

    private void ShowPasswordFunction()
    {
        PasswordUnmask.Visibility = Visibility.Visible;
        PasswordHidden.Visibility = Visibility.Collapsed;

        PasswordUnmask.Text = PasswordHidden.Password;
    }

    private void HidePasswordFunction()
    {
        PasswordUnmask.Visibility = Visibility.Collapsed;
        PasswordHidden.Visibility = Visibility.Visible;
    }

    private void PasswordHidden_PasswordChanged(object sender, RoutedEventArgs e)
    {
        PasswordUnmask.Text = PasswordHidden.Password;
    }
    #endregion

    private void PasswordHint_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        UserLoginViewModel user = (DataContext as LoginUsersManagerViewModel).SelectedUser;
        string passwordHint = user.PasswordHint?.Trim();
        // A hint made only of whitespace counts as missing, because it is trimmed before the
        // emptiness check.
        string message = string.IsNullOrEmpty(passwordHint) ? AppResources.NoPasswordHintPresent : AppResources.PasswordHintIs + "\n\r" + passwordHint;

        if (user.IsSuperUser)
        {
            message += "\r\n" + AppResources.WantToResetThePassword;
            // The reset handler receives a new User built from the selected entry's fields, not
            // the view model item itself.
            User _user = new()
            {
                IsSuperUser = user.IsSuperUser,
                Username = user.Username,
                Password = user.Password,
                PasswordHint = user.PasswordHint
            };
            // The event is raised only when the user presses OK; Cancel just dismisses the
            // message.
            if (MessageBox.Show(message, AppResources._AppName, MessageBoxButton.OKCancel, MessageBoxImage.Information) == MessageBoxResult.OK) OnForgottenPassword?.Invoke(_user);
        }
        else
        {
            message += "\r\n" + AppResources.YouCantResetThePassword;
            MessageBox.Show(message, AppResources._AppName, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }

    public event Action<User> OnForgottenPassword; 

    private void PasswordUnmask_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter || e.Key == Key.Return)
        {
            e.Handled = true;
            (DataContext as LoginUsersManagerViewModel).EntryCommand.Execute(SelectedCommandParameter);
        }
    }
}
