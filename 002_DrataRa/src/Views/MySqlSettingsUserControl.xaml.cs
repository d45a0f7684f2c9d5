/*
 * Code-behind for MySQL connection settings. On Loaded it sets a fresh MySqlCredentialViewModel as
 * DataContext and copies its Password into both the masked PasswordBox and the plain mirror
 * TextBox, because PasswordBox.Password cannot be bound. Holding the reveal control swaps the two
 * boxes. The port box rejects any keystroke that would not leave a number of at most five digits.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DrataRa.ViewModels.UserManagement;

namespace DrataRa.Views
{

    public partial class MySqlSettingsUserControl : DesertUserControl
    {

        private void ShowMysqlPassword_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ShowMysqlPasswordFunction();
        }
        private void ShowMysqlPassword_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            HideMysqlPasswordFunction();
        }
        private void ShowMysqlPassword_MouseLeave(object sender, MouseEventArgs e)
        {
            HideMysqlPasswordFunction();
        }

        public MySqlSettingsUserControl()
        {
            InitializeComponent();

            // This runs on every Loaded event, not once after InitializeComponent, so each load
            // replaces the DataContext with a new view model and reapplies its password.
            this.Loaded += (sender, args) =>
            {
                var viewModel = new MySqlCredentialViewModel(false);
                this.DataContext = viewModel;

                //Fuerzo en el correcto valor en los campos de contraseña
                UpdatePasswordProxyUnmaskText(viewModel.Password);
            };
        }

        private void PasswordMysqlHidden_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordMysqlUnmask.Text = PasswordMysqlHidden.Password;
        }


        /// <summary>
        /// Collapsed, unlike Hidden, takes the hidden box out of layout while the other one is
        /// shown.
        /// </summary>
        private void ShowMysqlPasswordFunction()
        {
            PasswordMysqlUnmask.Visibility = Visibility.Visible;
            PasswordMysqlHidden.Visibility = Visibility.Collapsed;
            PasswordMysqlUnmask.Text = PasswordMysqlHidden.Password;
        }

        private void HideMysqlPasswordFunction()
        {
            PasswordMysqlUnmask.Visibility = Visibility.Collapsed;
            PasswordMysqlHidden.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Metodo que actualiza el texto correcto de la contraseña de conexcion 
        /// </summary>
        /// <param name="newPassword"></param>
        private void UpdatePasswordProxyUnmaskText(string newPassword)
        {
            // Assigning Password also raises PasswordChanged, which writes the mirror too.
            PasswordMysqlHidden.Password = newPassword;
            PasswordMysqlUnmask.Text     = newPassword;
        }


        private void TextBoxPort_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Solo permite números y menos de 5 
            foreach (char c in e.Text)
            {
                if (!Char.IsDigit(c))
                {
                    e.Handled = true;
                    return;
                }
            }
            string newText = "";
            var senderTextbox = sender as BorderedPlaceHolderUserControl;
            // The candidate is the text the box would hold after this input. With a TextBox
            // source, the typed text replaces the selection at the caret: for "3306" with "06"
            // selected, typing "1" gives "331". Otherwise the typed text is appended to MainText.
            newText = e.OriginalSource is TextBox textBox
                ? textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text)
                : (senderTextbox.MainText != null) ? senderTextbox.MainText + e.Text : e.Text;

            // Verificar si el texto completo es un puerto válido
            if (!int.TryParse(newText, out int port) || newText.Length > 5)
            {
                e.Handled = true; // Bloquear la entrada si no es válida
            }
        }

    }
}
