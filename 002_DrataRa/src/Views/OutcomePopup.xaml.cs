/*
 * Outcome popup that closes itself on Escape: it registers for key-pressed application events
 * through the base constructor and routes them from OnEventChanged to its key handler.
 */
using System.Windows.Input;
using DrataRa.Enums;
using DrataRa.Services;

namespace DrataRa.Views
{
    public partial class OutcomePopup : DesertUserControl
    {
        public OutcomePopup() : base(DesertEvent.KEY_PRESSED)
        {
            InitializeComponent();
        }

        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            // The base handler runs first, then the parameter is cast to KeyEventArgs, so a
            // KEY_PRESSED event has to carry one or the cast throws.
            base.OnEventChanged(appEvent, parameter);

            if (appEvent == DesertEvent.KEY_PRESSED)
            {
                OnKeyPressed(null, (KeyEventArgs)parameter);
            }
        }

        /// <summary>
        /// Performs certain action when key is pressed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnKeyPressed(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                PopupUtility.ClosePopup(false);
            }
        }
    }
}
