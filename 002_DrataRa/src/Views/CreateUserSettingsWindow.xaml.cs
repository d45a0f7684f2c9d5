/*
 * Modal dialog that collects a user name, a role, a password and its confirmation, then closes
 * with DialogResult true only when every check passes. Each password field is a masked PasswordBox
 * overlaid by a plain text box: pressing the eye button shows the text box, and releasing it or
 * leaving the button restores the mask. PasswordChanged keeps each text copy current. Only the
 * first password is pushed to the CreateUserSettingsViewModel, and the confirmation stays in the
 * window. CheckCorrectData reads the text copies and the view model's duplicate check, shows every
 * problem in one message box and moves focus to the most relevant field.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DrataRa.ViewModels.Settings.Content.ModalWindows;
using DrataRa.Properties;

namespace DrataRa.Views;

public partial class CreateUserSettingsWindow : Window
{
    public CreateUserSettingsWindow()
    {
        InitializeComponent();

        // An owned window stays above its owner and is minimised with it.
        Owner = MainWindow.Instance;
        // Kept hidden until ShowHintPassword_Click shows it for ten seconds.
        hintPasswordText.Visibility = Visibility.Collapsed;

        Loaded += (_, _) => txtUser.Focus();
    }

    private void ShowPassword_PreviewMouseDown(object sender, MouseButtonEventArgs e) => ShowPasswordFunction();

    private void ShowPassword_PreviewMouseUp(object sender, MouseButtonEventArgs e) => HidePasswordFunction();

    private void ShowPassword_MouseLeave(object sender, MouseEventArgs e)
    {
        if (PasswordUnmask.Visibility == Visibility.Visible)
            HidePasswordFunction();
    }

    private void ShowPasswordFunction()
    {
        PasswordUnmask.Visibility = Visibility.Visible;
        PasswordHidden.Visibility = Visibility.Hidden;
        PasswordUnmask.Text = PasswordHidden.Password;
    }

    private void HidePasswordFunction()
    {
        PasswordUnmask.Visibility = Visibility.Hidden;
        PasswordHidden.Visibility = Visibility.Visible;
        // Returns keyboard focus to the masked box so typing continues there after the reveal
        // ends.
        PasswordHidden.Focus();
    }

    private void PasswordHidden_PasswordChanged(object sender, RoutedEventArgs e)
    {
        PasswordUnmask.Text = PasswordHidden.Password;
        (DataContext as CreateUserSettingsViewModel).Password = PasswordUnmask.Text;
    }

    private void ShowPassword1_PreviewMouseDown(object sender, MouseButtonEventArgs e) => ShowPassword1Function();

    private void ShowPassword1_PreviewMouseUp(object sender, MouseButtonEventArgs e) => HidePassword1Function();

    private void ShowPassword1_MouseLeave(object sender, MouseEventArgs e)
    {
        if (PasswordUnmask1.Visibility == Visibility.Visible)
            HidePassword1Function();
    }

    private void ShowPassword1Function()
    {
        PasswordUnmask1.Visibility = Visibility.Visible;
        PasswordHidden1.Visibility = Visibility.Hidden;
        PasswordUnmask1.Text = PasswordHidden1.Password;
    }

    private void HidePassword1Function()
    {
        PasswordUnmask1.Visibility = Visibility.Hidden;
        PasswordHidden1.Visibility = Visibility.Visible;
        PasswordHidden1.Focus();
    }

    private void PasswordHidden1_PasswordChanged(object sender, RoutedEventArgs e) => PasswordUnmask1.Text = PasswordHidden1.Password;

    private void ShowHintPassword_Click(object sender, RoutedEventArgs e)
    {
        hintPasswordText.Visibility = Visibility.Visible;
        // Each click starts its own timer, and any earlier timer still fires: clicks at 0 s and 5
        // s hide the hint at 10 s, not 15 s.
        var timer = new DispatcherTimer
        {
            Interval = System.TimeSpan.FromSeconds(10)
        };        
        timer.Tick += (s, args) =>
        {
            hintPasswordText.Visibility = Visibility.Collapsed;
            timer.Stop();
        };
        timer.Start();
    }

    private void BtnCreateUser_Click()
    {
        // On failure the dialog stays open, and CheckCorrectData has already shown the errors and
        // set focus.
        if (!CheckCorrectData()) return;

        DialogResult = true;
        Close();
    }

    private bool CheckCorrectData()
    {
        var passwordIsEmpty = false;
        var confirmPwdIsEmpty = false;
        var passwordNotCorrespond = false;
        var nameAlreadyPresent = false;
        var errorsList = new List<string>();

        if (string.IsNullOrEmpty(txtUser.Text))
            errorsList.Add(ConfigResources.InsertUserName);
        else
        {
            if ((DataContext as CreateUserSettingsViewModel).UserAlreadyExist(txtUser.Text))
                errorsList.Add(ConfigResources.UserAlreadyExists);
        };
        // At this point errorsList can hold only the name error, so this is true for an empty name
        // as well as for a duplicate one.
        nameAlreadyPresent = errorsList.Any();

        if (cmbRoles.SelectedValue is null)
            errorsList.Add(ConfigResources.ChooseRole);

        // Reads the text copies, which the PasswordChanged handlers keep equal to the masked
        // boxes.
        if (string.IsNullOrEmpty(PasswordUnmask.Text))
        {
            passwordIsEmpty = true;
            errorsList.Add(ConfigResources.InsertPassword);
        }

        if (string.IsNullOrEmpty(PasswordUnmask1.Text))
        {
            confirmPwdIsEmpty = true;
            errorsList.Add(ConfigResources.InsertConfirmationPassword);
        }

        // Compared only when both are filled, so an empty field gives just its "insert" message.
        // The comparison is ordinal and case-sensitive, so "Abc" and "abc" do not match.
        if (!passwordIsEmpty && !confirmPwdIsEmpty && !PasswordUnmask.Text.Equals(PasswordUnmask1.Text))
        {
            errorsList.Add(ConfigResources.TwoPasswordNotCorrespond);
            passwordNotCorrespond = true;
        }

        if (errorsList.Any())
        {
            // Every message, including the last, is followed by "\n\r".
            var msgToView = "";
            errorsList.ForEach(item =>
            {
                msgToView += item + "\n\r";
            });
            ValneviaMessageBox.Instance.ShowModal(msgToView);

            // Later Focus calls win, so the priority runs name field, then mismatch, then empty
            // password, then empty confirmation. With an empty name and an empty password, focus
            // ends in txtUser.
            if (confirmPwdIsEmpty)
                PasswordHidden1.Focus();
            if (passwordIsEmpty)
                PasswordHidden.Focus();
            if (passwordNotCorrespond)
            {
                PasswordHidden1.Focus();
                PasswordHidden1.SelectAll();
            }
            if (nameAlreadyPresent)
            {
                txtUser.Focus();
                txtUser.SelectAll();
            }
            return false;
        }
        return true;
    }

    #region Event Handers

    private void PasswordHidden_KeyDown(object sender, KeyEventArgs e)
    {
        // Every key except Enter returns here. Enter is marked handled and runs the same path as
        // the create button.
        if (e.Key is not Key.Enter || e.Key is not Key.Enter)
            return;

        e.Handled = true;
        BtnCreateUser_Click();
    }

    private void CreateUserButton_MouseUp(object sender, MouseButtonEventArgs e) => BtnCreateUser_Click();

    private void CancelCreateUserButton_MouseUp(object sender, MouseButtonEventArgs e)
    {
        // Setting DialogResult to false tells the ShowDialog caller the dialog was cancelled.
        DialogResult = false;
        Close();
    }

    #endregion
}
