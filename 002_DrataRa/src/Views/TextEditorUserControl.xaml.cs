/*
 * A popup editor shows a caption and some text, and it keeps the save button disabled until the
 * text is edited. On confirm it closes the popup and then passes the edited text to the callback
 * it was given. It subscribes to the popup-closing event, whose parameter is used as a key event,
 * so Escape closes the popup without saving.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DrataRa.Enums;
using DrataRa.Services;

namespace DrataRa.Views
{
    public partial class TextEditorUserControl : DesertUserControl
    {
        System.Action<string> saveTextActionToCall;

        public TextEditorUserControl(string caption, string text, System.Action<string> saveTextAction) : base(new DesertEvent[] { DesertEvent.PopupClosing })
        {
            InitializeComponent();

            txtCaption.Text = caption;
            textBox.Text = text;
            // Setting the text above raises TextChanged, so the button is disabled again
            // afterwards.
            saveCancelButtons.leftButton.IsEnabled = false;
            saveTextActionToCall = saveTextAction;

            
            this.Loaded += (a,b) =>
            {
                textBox.Focus();
            };
        }

        private void textBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // TextChanged can fire during InitializeComponent, before the buttons field is
            // assigned.
            if (saveCancelButtons != null)
                saveCancelButtons.leftButton.IsEnabled = true;
        }

        private void ConfirmTextSaving()
        {
            PopupUtility.ClosePopup(false);

            saveTextActionToCall(textBox.Text);
        }

        private void CancelTextSaving()
        {
            PopupUtility.ClosePopup(false);
        }

        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);

            switch (appEvent)
            {
                case DesertEvent.PopupClosing:
                    // The parameter for this event must be a KeyEventArgs, or the cast throws.
                    OnKeyPressed(null, (KeyEventArgs)parameter);
                    break;
                default:
                    break;
            }
        }

        private void OnKeyPressed(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CancelTextSaving();
            }
        }

        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Moves the view and the caret to the end of the text whenever the box gains focus.
            textBox.ScrollToEnd();
            textBox.CaretIndex = textBox.Text.Length;
        }
    }
}
