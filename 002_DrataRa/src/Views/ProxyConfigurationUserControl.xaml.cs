/*
 * Drives the proxy form used with settings, activation and expired-licence view models. On load it
 * copies the proxy password from whichever of these is the DataContext into both a masked password
 * box and a plain text box. Pressing the reveal control swaps in the plain box, and releasing it
 * or moving the mouse away swaps back. PasswordChanged keeps the plain copy in step. The port box
 * accepts only digit input that keeps the value at most 65535.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using DrataRa.ViewModels.Settings.Content;
using DrataRa.ViewModels.Activation;
using DrataRa.ViewModels;

namespace DrataRa.Views;

/// <summary>
///     Interaction logic for ProxyConfigurationUserControl.xaml
/// </summary>
public partial class ProxyConfigurationUserControl
{
    public ProxyConfigurationUserControl()
    {
        InitializeComponent();

        // Waits for Loaded so that the inherited DataContext is available. PasswordBox.Password
        // cannot be bound, so both boxes are filled in by hand.
        Loaded += (sender, args) =>
        {
            if (DataContext is GeneralSettingsViewModel settingsViewModel)
            {
                UpdatePasswordProxyUnmaskText(settingsViewModel.ProxyUserPassword);
            }

            if (DataContext is ActivationViewModel activationViewModel)
            {
                UpdatePasswordProxyUnmaskText(activationViewModel.ProxyUserPassword);
            }

            if (DataContext is ExpiredLicenceViewModel expiredLicenceViewModel)
            {
                UpdatePasswordProxyUnmaskText(expiredLicenceViewModel.ProxyUserPassword);
            }
        };
    }

    private void ShowProxyPassword_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        ShowProxyPasswordFunction();
    }

    private void ShowProxyPassword_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        HideProxyPasswordFunction();
    }

    private void ShowProxyPassword_MouseLeave(object sender, MouseEventArgs e)
    {
        HideProxyPasswordFunction();
    }

    // Event handler for the TextBox (On port #)
    private void TextBoxPort_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        string concatenatedString = "";
        // If input has length, concat input text with text for validation
        BorderedPlaceHolderUserControl? formPlaceHolder = sender as BorderedPlaceHolderUserControl;
        // Builds the text as it would read after this input by replacing the current selection
        // with it. Typing 6 after 6553 gives 65536, which is rejected, while typing 5 gives 65535,
        // which is accepted.
        concatenatedString = e.OriginalSource is TextBox textBox
            ? textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text)
            : formPlaceHolder?.MainText != null ? formPlaceHolder?.MainText + e.Text : e.Text;
        // Accept only digits
        foreach (char c in e.Text)
        {
            if (!char.IsDigit(c))
            {
                e.Handled = true;
                return;
            }
        }

        // Max port value = 65535
        if (!int.TryParse(concatenatedString, out int temporalPort) || concatenatedString.Length > 5 || temporalPort > 65535)
            e.Handled = true;
    }

    private void PasswordProxyHidden_PasswordChanged(object sender, RoutedEventArgs e)
    {
        PasswordProxyUnmask.Text = PasswordProxyHidden.Password;
    }

    private void ShowProxyPasswordFunction()
    {
        PasswordProxyUnmask.Visibility = Visibility.Visible;
        PasswordProxyHidden.Visibility = Visibility.Collapsed;
        PasswordProxyUnmask.Text = PasswordProxyHidden.Password;
    }

    private void HideProxyPasswordFunction()
    {
        PasswordProxyUnmask.Visibility = Visibility.Collapsed;
        PasswordProxyHidden.Visibility = Visibility.Visible;
    }

    private void UpdatePasswordProxyUnmaskText(string newPassword)
    {
        PasswordProxyHidden.Password = newPassword;
        PasswordProxyUnmask.Text = newPassword;
    }
}
