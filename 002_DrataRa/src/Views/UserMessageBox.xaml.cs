/*
 * Shows a colored message strip that grows downward in 5 px steps and shrinks back when closed,
 * plus a confirmation dialog and a modal variant. The Show* wrappers choose a brush and options
 * and all route into ShowMessage. ShowMessage runs any pending close callbacks, hides the previous
 * message at once, starts the grow loop and sets MAX_HEIGHT from the text's line count.
 * StartShowAnimation and StartHideAnimation share isShowing and Height, and each loop stops as
 * soon as the other flips isShowing. ShowModal moves the shared instance into a temporary window
 * and puts it back once that window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DrataRa.Properties;
using System.Threading.Tasks;
using static BradeRio.Properties.resParameters;
using DrataRa.Enums;
using DrataRa.Services;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    public partial class ValneviaMessageBox : DesertUserControl, Interfaces.Views.IValneviaMessageBox
    {
        /// <summary>
        /// Height changes by this many pixels per animation step, both when growing and when
        /// shrinking.
        /// </summary>
        private const int HEIGHT_ADJUSTMENT_EVERY_CYCLE = 5;

        private static readonly Brush ERROR_MESSAGE_BRUSH = ResourcesUtility.SecondStatusBrush;
        private static readonly Brush WARNING_MESSAGE_BRUSH = ResourcesUtility.ThirdStatusBrush;
        private static readonly Brush INFO_MESSAGE_BRUSH = ResourcesUtility.FirstStatusBrush;

        /// <summary>
        /// True from the start of a show until a hide begins; both animation loops test it, so
        /// starting one animation ends the loop of the other.
        /// </summary>
        private bool isShowing;
        private bool AutomaticClosing;

        /// <summary>
        /// Target height for the grow loop; CalculateHeightByLineCount overwrites it for each
        /// message.
        /// </summary>
        private double MAX_HEIGHT = 220;
        /// <summary>
        /// Milliseconds awaited between animation steps; ShowModal sets it to 0 while its window is
        /// open.
        /// </summary>
        private int AWAIT_TIME_DURING_ANIMATION = 5;

        /// <summary>
        /// Callbacks run once when a hide finishes, or when the next message replaces this one, and
        /// then cleared.
        /// </summary>
        public event Action OnClose;

        #region Constructor

        /// <summary>
        /// Registers for PreviewKeyDown, which OnEventChanged passes on to OnKeyPressed.
        /// </summary>
        public ValneviaMessageBox() : base(Enums.DesertEvent.PreviewKeyDown)
        {
            InitializeComponent();
            Height = 0; //The message box should be not visible at the beginning
        }

        #endregion

        #region Interface Implementations

        /// <summary>
        /// Read from MainWindow on every access; ShowModal writes the same instance back after
        /// moving it between parents.
        /// </summary>
        public static ValneviaMessageBox Instance => MainWindow.Instance.messageBox;

        public bool IsShown() => isShowing;

        /// <summary>
        /// Hides without animation, because showAnimation false sets Height to 0 before the shrink
        /// loop.
        /// </summary>
        public void Close() => StartHideAnimation(showAnimation: false);

        #endregion

        #region Private methods

        internal void ShowInfoMessage(Enums.UserMessage userMessage) =>
            ShowMessage(text: GetString(userMessage),
            background: INFO_MESSAGE_BRUSH,
            addCloseButton: true,
            addYesNoButtons: false,
            closeAutomatically: true,
            verticalAlignment: VerticalAlignment.Bottom);

        internal void ShowWarningMessage(Enums.UserMessage userMessage) =>
            ShowMessage(text: GetString(userMessage),
            background: WARNING_MESSAGE_BRUSH,
            addCloseButton: true,
            addYesNoButtons: false,
            closeAutomatically: true,
            verticalAlignment: VerticalAlignment.Bottom);

        /// <summary>
        /// Error messages stay open until the user closes them, unlike ShowAutoClosingErrorMessage
        /// below.
        /// </summary>
        internal void ShowErrorMessage(Enums.UserMessage userMessage, Action onClose = null) =>
            ShowMessage(GetString(userMessage), ERROR_MESSAGE_BRUSH, true, false, closeAutomatically: false,
            onClose, VerticalAlignment.Bottom);

        internal void ShowAutoClosingErrorMessage(Enums.UserMessage userMessage, Action onClose = null) =>
            ShowMessage(GetString(userMessage), ERROR_MESSAGE_BRUSH, true, false, closeAutomatically: true,
            onClose, VerticalAlignment.Bottom);

        public void ShowInfoMessage(string text) => ShowInfoMessage(text, null);

        public void ShowInfoMessage(string text, Action onClose) =>
            ShowMessage(text, INFO_MESSAGE_BRUSH, true, false, true, onClose, VerticalAlignment.Bottom);

        public void ShowWarningMessage(string text) => ShowMessage(text, WARNING_MESSAGE_BRUSH, true, false, true, null, VerticalAlignment.Bottom);

        public void ShowErrorMessage(string text, Action onClose = null) =>
            ShowMessage(text, ERROR_MESSAGE_BRUSH, true, false, false, onClose, VerticalAlignment.Bottom);

        public void ShowAutoClosingErrorMessage(string text, Action onClose = null) =>
            ShowMessage(text, ERROR_MESSAGE_BRUSH, addCloseButton: true, addYesNoButtons: false, closeAutomatically: true,
            onClose, VerticalAlignment.Bottom);

        public Action ActionOnYesButtonPressed { get; set; } = null;
        public Action ActionOnNoButtonPressed { get; set; } = null;
        public Action ActionOnCloseButtonPressed { get; set; } = null;

        /// <summary>
        /// Each handler unsubscribes itself before invoking its action, so the action runs at most
        /// once per subscription.
        /// </summary>
        private void PopupUtilityOnPressYesAndClose(bool obj)
        {
            PopupUtility.PressYesAndClose -= PopupUtilityOnPressYesAndClose;
            ActionOnYesButtonPressed?.Invoke();
        }

        private void PopupUtilityOnPressNoAndClose(bool obj)
        {
            PopupUtility.PressNoAndClose -= PopupUtilityOnPressNoAndClose;
            ActionOnNoButtonPressed?.Invoke();
        }

        /// <summary>
        /// Besides the close action, this lets other popups appear again.
        /// </summary>
        private void PopupUtilityPopupClosed(bool obj)
        {
            PopupUtility.PopupClosed -= PopupUtilityPopupClosed;
            PopupUtility.AvoidOtherPopups(false);
            ActionOnCloseButtonPressed?.Invoke();
        }

        /// <summary>
        /// The dialog
        /// </summary>
        /// <param name="text"></param>
        /// <returns>True if YES button has been pressed</returns>
        public bool AskForConfirmationDialog(string text, string textForTrueResponse = null, string textForFalseResponse = null)
        {
            // Dims the main window while the blocking dialog is open and restores full opacity
            // after it returns.
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Opacity = 0.5;
            }

            ValneviaPopupWindow dialog = new ValneviaPopupWindow(text, textForTrueResponse, textForFalseResponse);
            // ShowDialog returns a nullable bool; a null result counts as false.
            bool result = dialog.ShowDialog().GetValueOrDefault();

            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Opacity = 1;
            }

            return result;
        }

        private event Action OnConfirmClick;
        private event Action OnCancelClick;

        /// <summary>
        /// Shows the message box inside a modal window
        /// </summary>
        /// <param name="text"></param>
        /// <param name="leftButtonText"></param>
        /// <param name="rightButtonText"></param>
        /// <returns>Waits until the message box is closed</returns>
        public Enums.ValneviaMessageBoxResult ShowModal(string text, string leftButtonText = null, string rightButtonText = null)
        {
            Enums.ValneviaMessageBoxResult result = Enums.ValneviaMessageBoxResult.LeftButton;

            Window modalWindow = new Window();
            modalWindow.Owner = Application.Current.MainWindow;
            modalWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            modalWindow.WindowStyle = WindowStyle.None;
            modalWindow.ResizeMode = ResizeMode.NoResize;
            modalWindow.Width = Instance.Width + 2; // +2: We have a border around
            modalWindow.ShowInTaskbar = false;
            modalWindow.AllowsTransparency = true;
            modalWindow.Background = Brushes.Transparent;
            modalWindow.BorderThickness = new Thickness(0);
            modalWindow.VerticalAlignment = VerticalAlignment.Center;
            modalWindow.HorizontalAlignment = HorizontalAlignment.Center;
            modalWindow.MinWidth = 700;
            modalWindow.MinHeight = 220;

            // A WPF element can have only one parent, so the control must leave the main grid
            // before it is added to the new Grid.
            MainWindow.Instance.MainWindowGeneralGrid.Children.Remove(Instance);
            Grid buttonParent = new Grid();
            buttonParent.Children.Add(Instance);

            Border modalMessageBorder = new Border { Child = buttonParent };

            modalWindow.Content = modalMessageBorder;

            Instance.ShowMessage(text: text,
                background: INFO_MESSAGE_BRUSH,
                addCloseButton: true,
                addYesNoButtons: false,
                closeAutomatically: false,
                onClose: null,
                verticalAlignment: VerticalAlignment.Bottom);

            // More or less to avoid the window jumping as a bungee when displaying the modal window
            Instance.AWAIT_TIME_DURING_ANIMATION = 0;
            // Runs when the hide finishes, and closing the window lets ShowDialog below return.
            Instance.OnClose += () =>
            {
                Instance.AWAIT_TIME_DURING_ANIMATION = 5; //Restore state to avoid weird animation on the mirspiro MainWindow
                modalWindow.Close();
            };

            // Blocks until modalWindow is closed by the OnClose handler above.
            modalWindow.ShowDialog();

            // Returns the control to the main grid so that later non-modal messages appear there
            // again.
            buttonParent.Children.Remove(Instance);
            MainWindow.Instance.MainWindowGeneralGrid.Children.Add(Instance);
            MainWindow.Instance.messageBox = Instance;

            return result;
        }

        /// <summary>
        /// Each read builds a new command that raises OnConfirmClick; CancelCommand does the same
        /// for OnCancelClick.
        /// </summary>
        public SimpleCommand ConfirmCommand => new(() => OnConfirmClick?.Invoke());

        public SimpleCommand CancelCommand => new(() => OnCancelClick?.Invoke());

        #endregion

        #region Event responder

        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);

            switch (appEvent)
            {
                case DesertEvent.PreviewKeyDown:
                    // For this event the parameter is expected to be KeyEventArgs; any other type
                    // makes the cast throw.
                    OnKeyPressed(null, (KeyEventArgs)parameter);
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Animations and management of the shown/hidden info message

        private async void OnKeyPressed(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Waits 200 ms, then closes only if a message is still shown at that point.
                await Task.Delay(200);
                if (IsShown())
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Given a message and a background, display the content in a dynamically expanding animation, based on the valneviaMessageBox's height property
        /// </summary>
        /// <param name="text"></param>
        /// <param name="background"></param>
        /// <param name="addCloseButton"></param>
        /// <param name="addYesNoButtons"></param>
        /// <param name="closeAutomatically"></param>
        /// <param name="onClose"></param>
        /// <param name="verticalAlignment"></param>
        private async void ShowMessage(string text, Brush background, bool addCloseButton, bool addYesNoButtons, bool closeAutomatically, Action onClose = null, VerticalAlignment verticalAlignment = VerticalAlignment.Bottom)
        {
            AutomaticClosing = closeAutomatically;

            Application.Current.Dispatcher.Invoke(delegate
            {
                VerticalAlignment = verticalAlignment;
                // The previous message's callbacks run now, and OnClose is cleared first, so the
                // instant hide below finds it null and does not run them a second time.
                if (OnClose is not null)
                {
                    Action previousOnClose = OnClose;
                    OnClose = null;
                    previousOnClose.Invoke();
                }

                // With Height set to 0 the shrink loop never awaits, so isShowing is false and the
                // buttons are re-enabled before StartShowAnimation runs.
                StartHideAnimation(false);

                CloseButton.Visibility = addCloseButton ? Visibility.Visible : Visibility.Collapsed;
                ConfirmCancelButtons.Visibility = addYesNoButtons ? Visibility.Visible : Visibility.Collapsed;

                if (addCloseButton)
                {
                    CloseButton.Text.Focus();
                }

                MessageColor.Background = background;
                // Runs at once up to its first await (isShowing set, one 5 px step), so the text
                // and MAX_HEIGHT set below are in place before the loop checks again.
                StartShowAnimation();
                MessageText.Text = text;

                CalculateHeightByLineCount();
            });

            // Added after the dispatcher block so that the previous-callback step above cannot run
            // the new callback.
            if (onClose != null)
            {
                OnClose += onClose;
            }

            if (AutomaticClosing)
            {
                // Waits 3 s per line plus 2 s, so two lines wait 8000 ms; a LineCount of -1 gives
                // -1000, and Math.Max raises it to 1 ms.
                await Task.Delay(Math.Max(1, MessageText.LineCount * 3000 + 2000));

                Application.Current.Dispatcher.Invoke(delegate
                {
                    StartHideAnimation(true);
                });
            }
        }

        /// <summary>
        /// Calculate the height of the text message based on the current font, his size and the textbox lines count.
        /// This grows for every line available up-to-down
        /// </summary>
        private void CalculateHeightByLineCount()
        {
            const double MIN_HEIGHT = 220;

            // LineCount is -1 while the text box has no layout yet; that case counts as one line.
            int lines = MessageText.LineCount != -1 ? MessageText.LineCount : 1;

            double LINE_HEIGHT = MessageText.FontSize * MessageText.FontFamily.LineSpacing;
            // With FontSize 16 and LineSpacing 1.2 a line is 19.2 px, so 3 lines give
            // Math.Round(57.6) = 58, and 58 + 220 - 100 = 178.
            MAX_HEIGHT = Math.Round(lines * LINE_HEIGHT) + MIN_HEIGHT - 100;

            // If the height is not a number divisible by 5 (it should, as it grows by 5 px evn time), we need to make it grow again
            if (Height % HEIGHT_ADJUSTMENT_EVERY_CYCLE > 0)
            {
                int desiredCycles = (int)(Height / HEIGHT_ADJUSTMENT_EVERY_CYCLE) + 1;
                MAX_HEIGHT = desiredCycles * HEIGHT_ADJUSTMENT_EVERY_CYCLE;
            }
        }

        /// <summary>
        /// Show message animation
        /// </summary>
        private async void StartShowAnimation()
        {
            // While a message is showing, a second call does nothing.
            if (!isShowing)
            {
                
                isShowing = true;

                // Stops at MAX_HEIGHT or when a hide starts; since each step adds 5, Height can
                // end up to 4 px above a MAX_HEIGHT that is not a multiple of 5.
                while (Height < MAX_HEIGHT && isShowing)
                {
                    Height += HEIGHT_ADJUSTMENT_EVERY_CYCLE;
                    await Task.Delay(AWAIT_TIME_DURING_ANIMATION);
                }
            }
        }

        /// <summary>
        /// Hide message animation
        /// </summary>
        private async void StartHideAnimation(bool showAnimation = true)
        {
            
            if (isShowing)
            {
                if (!showAnimation)
                {
                    Height = 0;
                }

                // The buttons stay disabled for the whole shrink and are re-enabled only after the
                // callbacks have run.
                ConfirmCancelButtons.IsEnabled = false;
                CloseButton.IsEnabled = false;
                isShowing = false;

                // A show that starts during the shrink sets isShowing to true and ends this loop
                // early.
                while (Height > 0 && !isShowing)
                {
                    Height -= HEIGHT_ADJUSTMENT_EVERY_CYCLE;

                    await Task.Delay(AWAIT_TIME_DURING_ANIMATION);
                }

                OnClose?.Invoke();
                OnClose = null;

                ConfirmCancelButtons.IsEnabled = true;
                CloseButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Used to close the info message
        /// </summary>
        /// <param name="e"></param>
        private void OnExitButtonPressed(object sender, MouseButtonEventArgs e)
        {
            StartHideAnimation(false);
        }

        #endregion

        /// <summary>
        /// Returns the message to show by using your UserMessages file onto Resources
        /// </summary>
        /// <param name="userMessage"></param>
        /// <returns></returns>
        private static string GetString(UserMessage userMessage)
        {
            // The resource key is the enum member's name; ResourceManager.GetString returns null
            // when no such key exists.
            string message = UserMessages.ResourceManager.GetString(userMessage.ToString());

            // Manually Added messages to the UserMessages.resx which contain a '{0}'
            if (userMessage == Enums.UserMessage.UpdateSecurityTokenToModelVersion)
                message = string.Format(message, MVV);

            return message;
        }

        private static string GetString(UserQuestion userQuestion)
        {
            return UserQuestions.ResourceManager.GetString(userQuestion.ToString());
        }

        /// <summary>
        /// The Enter key closes the message instantly, like the close button.
        /// </summary>
        private void OnEnterKeyPressed(object sender, RoutedEventArgs e)
        {
            StartHideAnimation(false);
        }
    }
}
