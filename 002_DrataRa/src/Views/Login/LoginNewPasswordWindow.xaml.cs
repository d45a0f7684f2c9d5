/*
 * Asks for a new password and its repetition. Each field pairs a masked PasswordBox with an
 * unmasked TextBox that is shown while the reveal button is held and kept in sync on every change.
 * Saving, by click or by Enter in the repeat box, validates the TextBox copies and closes with
 * DialogResult true on success. At login an empty password, or cancelling, is accepted only after
 * a Yes/No confirmation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SyviVia.Enums; 
using System.Collections.Generic;
using System.Windows.Threading;
using System;
using DrataRa.ViewModels;
using DrataRa.Extensions;
using DrataRa.Properties;
using SyviVia.AdditionalModels;

namespace DrataRa.Views.Login;

public partial class LoginNewPasswordWindow : Window
{
    /// <summary>
    /// Set once by the constructor; true switches empty-password and cancel handling to the
    /// confirmation flow used at login.
    /// </summary>
    private readonly bool IsLoggingIn;
    public LoginNewPasswordWindow(bool isLoggingIn = true)
    {
        InitializeComponent();
        Owner = MainWindow.Instance;
        hintPasswordText.Visibility = Visibility.Collapsed;
        IsLoggingIn = isLoggingIn;
        Loaded += (a, b) => { PasswordHidden.Focus();  };
    }

    #region PasswordField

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

    /// <summary>
    /// Releasing the button or moving the mouse off it hides the text again, so the password is
    /// visible only while the button is held.
    /// </summary>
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
        // CheckCorrectData reads this TextBox copy, so it must follow every change even while it
        // is hidden.
        PasswordUnmask.Text = PasswordHidden.Password;

        //Forcing data context password property to update
        (DataContext as LoginNewPasswordViewModel).Password = PasswordUnmask.Text;
    }
    #endregion

    #region RepeatPasswordField

    private void ShowPassword_PreviewMouseDown1(object sender, MouseButtonEventArgs e)
    {
        ShowPasswordFunction1();
    }

    private void ShowPassword_PreviewMouseUp1(object sender, MouseButtonEventArgs e)
    {
        HidePasswordFunction1();
    }

    private void ShowPassword_MouseLeave1(object sender, MouseEventArgs e)
    {
        HidePasswordFunction1();
    }

    private void ShowPasswordFunction1()
    {
        PasswordUnmask1.Visibility = Visibility.Visible;
        PasswordHidden1.Visibility = Visibility.Collapsed;

        PasswordUnmask1.Text = PasswordHidden1.Password;
    }

    private void HidePasswordFunction1()
    {
        PasswordUnmask1.Visibility = Visibility.Collapsed;
        PasswordHidden1.Visibility = Visibility.Visible;
    }

    private void PasswordHidden_PasswordChanged1(object sender, RoutedEventArgs e)
    {
        // Unlike the first field, this copy is not pushed to the view model; it is used only for
        // the comparison in CheckCorrectData.
        PasswordUnmask1.Text = PasswordHidden1.Password;
    }
    #endregion

    #region Data Validation
    /// <summary>
    /// Collects every problem before reporting, so one message can list several. The mismatch check
    /// runs only when both fields are filled. Example: outside login, an empty first field with
    /// "abc" repeated gives only InsertPassword, while "abc" and "abd" give only
    /// TwoPasswordNotCorrespond.
    /// </summary>
    private bool CheckCorrectData()
    {
        bool typeISEmpty = false,
            repeatPasswordIsEmpty = false,
            noCorresponds = false;

        int ok = 1;
        List<string> errorsFound = [];

        if (ok == 1)
        {
            if (string.IsNullOrEmpty(PasswordUnmask.Text))
            {
                // At login an empty first field ends validation: the result is the user's Yes/No
                // answer, and the repeat field is never checked.
                if (IsLoggingIn)
                    return LoginEmptyPasswordAccepted();
                else
                {
                    typeISEmpty = true;
                    errorsFound.Add(ConfigResources.InsertPassword);
                }
            }

            if (string.IsNullOrEmpty(PasswordUnmask1.Text))
            {
                repeatPasswordIsEmpty = true;
                errorsFound.Add(ConfigResources.InsertConfirmationPassword);
            }

            if (!typeISEmpty && !repeatPasswordIsEmpty && !PasswordUnmask.Text.Equals(PasswordUnmask1.Text))
            {
                errorsFound.Add(ConfigResources.TwoPasswordNotCorrespond);
                noCorresponds = true;
            }
        }
        if (errorsFound.Count > 0)
        {
            string msgToView = string.Empty;
            errorsFound.Insert(0, AppResources.ErrorsFound);
            errorsFound.ForEach(item => msgToView += item + "\n\r");

            if (MainWindow.Instance == null)
                MessageBox.Show(msgToView, AppResources._AppName);
            else
                ValneviaMessageBox.Instance.ShowModal(msgToView);

            // The focus calls run in this order so the last applicable one wins. A mismatch
            // selects the repeat field, and when both fields are empty the first field gets focus.
            if (repeatPasswordIsEmpty)
            {
                PasswordHidden1.Focus();
            }

            if (typeISEmpty)
            {
                PasswordHidden.Focus();
            }

            if (noCorresponds)
            {
                PasswordHidden1.Focus();
                PasswordHidden1.SelectAll();
            }

            return false;
        }

        return true;
    }

    private static bool LoginEmptyPasswordAccepted()
    {
        return MessageBox.Show(AppResources.LoginEmptyPasswordConfirmation, AppResources._AppName, MessageBoxButton.YesNo,
                          MessageBoxImage.Warning) == MessageBoxResult.Yes;
    }

    #endregion

    #region Key handlers

    private void PasswordHidden1_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter || e.Key == Key.Return)
        {
            e.Handled = true;
            btnCreateUser_Click();
        }
    }
    #endregion

    #region Button handlers

    private void SavePassword_MouseUp(object sender, MouseButtonEventArgs e)
    {
        btnCreateUser_Click();
    }

    /// <summary>
    /// At login, cancelling means going on with an empty password. The first field is cleared and
    /// the window closes with DialogResult false only after the user confirms; answering No keeps
    /// it open.
    /// </summary>
    private void CancelSavePassword_MouseUp(object sender, MouseButtonEventArgs e)
    {
        if (IsLoggingIn)
        {
            if (LoginEmptyPasswordAccepted())
            {
                PasswordUnmask.Text = string.Empty;
                DialogResult = false;
                Close();
            }
        }
        else
        {
            DialogResult = false;
            Close();
        }
    }

    private void btnCreateUser_Click()
    {
        if (CheckCorrectData())
        {
            DialogResult = true;
            Close();
        }
    }
    #endregion

    private void ShowHintPassword_Click(object sender, RoutedEventArgs e)
    {
        hintPasswordText.Visibility = Visibility.Visible;
        // Each click starts its own timer, which hides the hint after ten seconds and stops itself
        // so it fires once.
        var timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(10) };
        timer.Tick += (s, args) =>
        {
            hintPasswordText.Visibility = Visibility.Collapsed;
            timer.Stop();
        };
        timer.Start();
    }
}
