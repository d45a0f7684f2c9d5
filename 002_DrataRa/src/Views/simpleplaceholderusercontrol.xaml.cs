/*
 * Text box with a placeholder that restyles itself as text appears (bold, black, placeholder
 * tooltip) or disappears (gray italic), and debounces text changes before passing the text to
 * CallbackAfterTimer. Each change cancels the previous pending call; non-empty text waits 250 ms
 * and the callback runs on the main thread only if no newer change arrived. An optional spinner
 * from the template is shown while text is non-empty and hidden when a debounce pass ends.
 * ButtonCommand and ButtonCommandParameter are exposed as bindable dependency properties.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace DrataRa.Views
{
    public partial class SimplePlaceHolderUserControl : BasePlaceholderTextBox
    {
        public static readonly DependencyProperty ButtonCommandProperty =
            DependencyProperty.Register(nameof(ButtonCommand), typeof(ICommand), typeof(SimplePlaceHolderUserControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty ButtonCommandParameterProperty =
            DependencyProperty.Register(nameof(ButtonCommandParameter), typeof(object), typeof(SimplePlaceHolderUserControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));       

        /// <summary>
        /// Token source of the most recent pending callback; every text change cancels it, and it
        /// is replaced when a callback is set.
        /// </summary>
        private System.Threading.CancellationTokenSource cancellationTokenSource;

        public SimplePlaceHolderUserControl()
        {
            InitializeComponent();
            this.TextChanged += PlaceholderTextBox_TextChanged;
        }
        /// <summary>
        /// Looked up in the applied template on each access; it is null when the template has no
        /// Viewbox named SpinnerViewbox.
        /// </summary>
        internal System.Windows.Controls.Viewbox SpinnerViewBox
        {
            get
            {
                return this.Template.FindName("SpinnerViewbox", this) as System.Windows.Controls.Viewbox;
            }
        }

        /// <summary>
        /// Emptying Text raises TextChanged, which restyles the box and, with empty text, invokes
        /// the callback without delay.
        /// </summary>
        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            Text = "";
        }
        public ICommand ButtonCommand
        {
            get { return (ICommand)GetValue(ButtonCommandProperty); }
            set { SetValue(ButtonCommandProperty, value); }
        }

        public object ButtonCommandParameter
        {
            get { return (object)GetValue(ButtonCommandParameterProperty); }
            set { SetValue(ButtonCommandParameterProperty, value); }
        }

        /// <summary>
        /// Receives the text after the debounce delay; while it is null, no token source or delay
        /// is created.
        /// </summary>
        public static readonly DependencyProperty CallbackAfterTimerProperty =
DependencyProperty.Register(nameof(CallbackAfterTimer),
typeof(Action<string>), typeof(SimplePlaceHolderUserControl), new PropertyMetadata(null));

        public Action<string> CallbackAfterTimer
        {
            get { return (Action<string>)GetValue(CallbackAfterTimerProperty); }
            set { SetValue(CallbackAfterTimerProperty, value); }
        }

        public bool ShowSpinnerWhileWriting
        {
            get { return (bool)GetValue(ShowSpinnerWhileWritingProperty); }
            set { SetValue(ShowSpinnerWhileWritingProperty, value); }
        }
        public static readonly DependencyProperty ShowSpinnerWhileWritingProperty =
DependencyProperty.Register(nameof(ShowSpinnerWhileWriting),
typeof(bool), typeof(SimplePlaceHolderUserControl), new PropertyMetadata(false));


        private async void PlaceholderTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ShowSpinnerWhileWriting)
            {
                if (string.IsNullOrEmpty(Text))
                {
                    this.SpinnerViewBox.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.SpinnerViewBox.Visibility = Visibility.Visible;
                }
            }


            if (sender is SimplePlaceHolderUserControl)
            {
                var me = sender as SimplePlaceHolderUserControl;
                // The placeholder becomes a tooltip only once text is present and a placeholder is
                // set.
                me.ToolTip = (string.IsNullOrEmpty(me.Text) || string.IsNullOrEmpty(Placeholder) ? null : Placeholder);
                me.FontWeight = string.IsNullOrEmpty(me.Text) ? FontWeights.Normal : FontWeights.Bold;
                me.FontStyle = string.IsNullOrEmpty(me.Text) ? FontStyles.Italic : FontStyles.Normal;
                me.Foreground = string.IsNullOrEmpty(me.Text) ? Brushes.Gray : Brushes.Black;
            }

            // Cancel the previous delayed action
            cancellationTokenSource?.Cancel();

            if (CallbackAfterTimer != null)
            {
                // Create a new cancellation token source for the current action
                cancellationTokenSource = new System.Threading.CancellationTokenSource();
                // Captured locally so that after the await this pass checks its own token, not one
                // replaced by a later change.
                System.Threading.CancellationTokenSource currentToken = this.cancellationTokenSource;

                // Empty text skips the delay, so clearing reports "" immediately.
                if (!string.IsNullOrEmpty(Text))
                    await Task.Delay(250);

                // If the user hasn't made further changes
                if (currentToken != null && currentToken.IsCancellationRequested == false)
                {
                    // execute the action on main thread (execute the delegated update action)

                    ValneviaUtilities.AsyncUtility.DoOnMainThread(() =>
                    {
                        // Reads Text at invocation time, so the callback gets the current value.
                        CallbackAfterTimer?.Invoke(Text);
                    });
                }
                // Runs whether or not this pass invoked the callback.
                this.SpinnerViewBox.Visibility = Visibility.Collapsed;
            }
        }
    }
}
