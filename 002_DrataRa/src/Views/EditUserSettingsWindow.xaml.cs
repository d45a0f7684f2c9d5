/*
 * Code-behind for a modal dialog that edits a user. It checks that a role is chosen. When the
 * change-password box is checked, it also checks a password and its confirmation, and it closes
 * with DialogResult true only if every check passes. Each password field pairs a masked
 * PasswordBox with a plain TextBox that mirrors it, and holding the reveal control swaps which one
 * is shown. The checks read the mirrored TextBox text, so the PasswordChanged handlers must keep
 * those mirrors current. Enter in a password box and the save control both go through
 * btnCreateUser_Click, while cancel closes with DialogResult false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using DrataRa.Enums;
using DrataRa.ViewModels.Settings.Content.ModalWindows;

namespace DrataRa.Views
{
    public partial class EditUserSettingsWindow : Window
    {

        public EditUserSettingsWindow()
        {
            this.InitializeComponent();
            // Making the main window the owner keeps this dialog above it.
            this.Owner = MainWindow.Instance;
            // The password hint stays collapsed until ShowHintPassword_Click shows it.
            hintPasswordText.Visibility = Visibility.Collapsed;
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

        /// <summary>
        /// The plain TextBox is refreshed from the PasswordBox as it is revealed. Hidden rather
        /// than Collapsed keeps the masked box's layout space, so the swap does not shift the form.
        /// </summary>
        private void ShowPasswordFunction()
        {
            this.PasswordUnmask.Visibility = Visibility.Visible;
            this.PasswordHidden.Visibility = Visibility.Hidden;
            this.PasswordUnmask.Text = this.PasswordHidden.Password;
        }

        private void HidePasswordFunction()
        {
            this.PasswordUnmask.Visibility = Visibility.Hidden;
            this.PasswordHidden.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Besides mirroring the text for validation, the first password is pushed to the view
        /// model's ModifiedPasswordOnEditing on every change. The confirmation field's handler only
        /// mirrors its text and never sends it to the view model.
        /// </summary>
        private void PasswordHidden_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.PasswordUnmask.Text = this.PasswordHidden.Password;
            (this.DataContext as CreateUserSettingsViewModel).ModifiedPasswordOnEditing = PasswordUnmask.Text;

        }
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
            this.PasswordUnmask1.Visibility = Visibility.Visible;
            this.PasswordHidden1.Visibility = Visibility.Hidden;
            this.PasswordUnmask1.Text = this.PasswordHidden1.Password;
        }

        private void HidePasswordFunction1()
        {
            this.PasswordUnmask1.Visibility = Visibility.Hidden;
            this.PasswordHidden1.Visibility = Visibility.Visible;
        }

        private void PasswordHidden_PasswordChanged1(object sender, RoutedEventArgs e)
        {
            this.PasswordUnmask1.Text = this.PasswordHidden1.Password;
        }

        /// <summary>
        /// Comprueba que la combinación de datos es correcta
        /// </summary>
        /// <returns></returns>
        private bool CheckCorrectData()
        {
            
            bool issueWithPassword = false;
            bool issueWithConfirmationPassword = false;
            bool differentPasswords = false;

            var changePasswordChecked = (bool)this.chkChangePassword.IsChecked;

            //Comprueba el role que se ha selccionado
            var issueFound = new List<string>();
            if (cmbRoles.SelectedValue == null)
            {
                 issueFound.Add(Properties.ConfigResources.ChooseRole);
            }

            //Tiene que chequear su contraseña solo si ha marcado la casilla
            if (changePasswordChecked)
            {
                if (string.IsNullOrEmpty(PasswordUnmask.Text))
                {
                    issueWithPassword = true;
                    issueFound.Add(Properties.ConfigResources.InsertPassword);
                }

                if (string.IsNullOrEmpty(PasswordUnmask1.Text))
                {
                    issueWithConfirmationPassword = true;
                    issueFound.Add(Properties.ConfigResources.InsertConfirmationPassword);
                }

                // The passwords are compared only when both fields are filled, so an empty field
                // yields just its "insert" message and not a mismatch as well. The comparison is
                // ordinal and case-sensitive, so "Abc" and "abc" count as different.
                if (!issueWithPassword && !issueWithConfirmationPassword )
                {
                    if (!PasswordUnmask.Text.Equals(PasswordUnmask1.Text))
                    {
                        issueFound.Add(Properties.ConfigResources.TwoPasswordNotCorrespond);
                        differentPasswords = true;
                    }
                }
            }
            
            //Unimos los errores en un string unico
            if (issueFound.Any())
            {
                var msgToView = string.Empty;

                // Each message is followed by "\n\r", so two issues A and B give "A\n\rB\n\r".
                issueFound.ForEach(item => { msgToView += item + "\n\r"; });
                ValneviaMessageBox.Instance.ShowModal(msgToView);

                // These focus calls run in order, so the last one that applies wins. A missing
                // main password takes focus over a missing confirmation. A mismatch, which only
                // arises when both fields are filled, focuses the confirmation and selects its
                // text for retyping.
                if (issueWithConfirmationPassword)
                {
                    this.PasswordHidden1.Focus();
                }

                if (issueWithPassword)
                {
                    this.PasswordHidden.Focus();
                }

                if (differentPasswords)
                {
                    this.PasswordHidden1.Focus();
                    this.PasswordHidden1.SelectAll();
                }

                return false;
            }

            return true;

        }

        private void PasswordHidden_KeyDown(object sender, KeyEventArgs e)
        {
            // Both key names are checked, and any other key returns early. Handled stops the Enter
            // key from reaching later handlers once the save attempt starts.
            if (e.Key != Key.Return && e.Key != Key.Enter) { return; }
            e.Handled = true;
            this.btnCreateUser_Click();
        }

        private void SaveUserButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.btnCreateUser_Click();
        }

        private void CancelSaveUserButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Setting DialogResult to false makes ShowDialog return false to the caller.
            DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// If validation fails, the window stays open with the message shown and focus moved. If it
        /// succeeds, DialogResult true reports the save to the caller.
        /// </summary>
        private void btnCreateUser_Click()
        {
            
            //Si hay que comprobar las contraseñas
            if (CheckCorrectData())
            {
                DialogResult = true;
                this.Close();
            }
            
            
        }

        /// <summary>
        /// Shows the hint for ten seconds. Each click creates and starts its own timer, which stops
        /// itself after its first tick.
        /// </summary>
        private void ShowHintPassword_Click(object sender, RoutedEventArgs e)
        {
            hintPasswordText.Visibility = Visibility.Visible;

            // Crear un DispatcherTimer para ocultar hintPasswordText después de 10 segundos
            var timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(10)
            };

            timer.Tick += (s, args) =>
            {
                hintPasswordText.Visibility = Visibility.Collapsed;
                timer.Stop();
            };

            // Iniciar el temporizador
            timer.Start();
        }
    }
}
