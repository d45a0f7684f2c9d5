/*
 * A text box that debounces typing: each text change bumps a counter and starts a 250 ms wait, and
 * only a change still the latest after that wait passes the current text to CallbackAfterTimer and
 * hides the spinner. When ShowSpinnerWhileWriting is set, the template's spinner shows while
 * non-empty text waits for its search. Escape and the clear button empty the text, which runs the
 * same debounced path.
 */
using System;
using System.CodeDom.Compiler;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for PatientSearchTextBox.xaml
    /// </summary>
    public partial class PatientSearchTextBox : BasePlaceholderTextBox
    {
        public static readonly DependencyProperty ButtonCommandProperty =
            DependencyProperty.Register(nameof(ButtonCommand), typeof(ICommand), typeof(PatientSearchTextBox), new FrameworkPropertyMetadata((object) null));

        public static readonly DependencyProperty ButtonCommandParameterProperty =
            DependencyProperty.Register(nameof(ButtonCommandParameter), typeof(object), typeof(PatientSearchTextBox), new FrameworkPropertyMetadata((object) null));

        /// <summary>
        /// Looked up by name in the applied template on each access, so it is only found once the
        /// template is applied.
        /// </summary>
        internal Viewbox SpinnerViewBox => Template.FindName("SpinnerViewbox", this) as Viewbox;
        public ICommand ButtonCommand
        {
            get { return (ICommand) GetValue(ButtonCommandProperty); }
            set { SetValue(ButtonCommandProperty, value); }
        }

        public object ButtonCommandParameter
        {
            get { return (object) GetValue(ButtonCommandParameterProperty); }
            set { SetValue(ButtonCommandParameterProperty, value); }
        }

        /// <summary>
        /// No default is given, so it is null until set; the ?. call skips it then.
        /// </summary>
        public static readonly DependencyProperty CallbackAfterTimerProperty =
            DependencyProperty.Register(nameof(CallbackAfterTimer), typeof(Action<string>), typeof(PatientSearchTextBox));

        public Action<string> CallbackAfterTimer
        {
            get { return (Action<string>) GetValue(CallbackAfterTimerProperty); }
            set { SetValue(CallbackAfterTimerProperty, value); }
        }

        public PatientSearchTextBox()
        {
            InitializeComponent();

            // TextChanged is attached only after Loaded, so text set before the control loads
            // starts no search.
            Loaded += (a, b) =>
            {
                TextChanged += (o, e) => OnTextChanged();
            };

            this.KeyUp += (o, e) =>
            {
                OnUserPressedKey(e.Key);
            };
        }

        public static readonly DependencyProperty ShowSpinnerWhileWritingProperty =
            DependencyProperty.Register(nameof(ShowSpinnerWhileWriting), typeof(bool), typeof(PatientSearchTextBox), new PropertyMetadata(false));

        public bool ShowSpinnerWhileWriting
        {
            get { return (bool) GetValue(ShowSpinnerWhileWritingProperty); }
            set { SetValue(ShowSpinnerWhileWritingProperty, value); }
        }

        /// <summary>
        /// Each pending search compares the value it captured with this one to learn whether a
        /// newer change arrived.
        /// </summary>
        private int _searchTaskCount;

        /// <summary>
        /// Whenever the user uses escape, clear the textbox.
        /// </summary>
        private void OnUserPressedKey(Key key)
        {
            switch (key)
            {
                case Key.Escape:
                    ClearText();
                    break;
                default:
                    break;
            }
        }

        private async void StartSearch(bool shouldWait)
        {
            // Example: typing "a" then "b" within 250 ms sets the count to 1, then 2; the first
            // search captured 1, sees 2 and does nothing, while the second captured 2 and reports
            // "ab".
            var searchTaskCountWhenStarted = _searchTaskCount;

            if (shouldWait)
            {
                await Task.Delay(250);
            }
            
            if (searchTaskCountWhenStarted == _searchTaskCount || shouldWait == false)
            {
                CallbackAfterTimer?.Invoke(Text);
                SpinnerViewBox.Visibility = Visibility.Collapsed;
            }
        }

        private void OnTextChanged()
        {
            // Incremented before starting, so the new search captures the new value and every
            // older one becomes stale.
            _searchTaskCount++;
            StartSearch(true);

            if (ShowSpinnerWhileWriting)
            {
                if (String.IsNullOrEmpty(Text))
                {
                    SpinnerViewBox.Visibility = Visibility.Collapsed;
                }
                else
                {
                    SpinnerViewBox.Visibility = Visibility.Visible;
                }
            }
        }

        private void ClearButton_Click(object o, MouseButtonEventArgs e)
        {
            ClearText();
        }

        private void ClearText()
        {
            // Setting Text raises TextChanged, so clearing also reports an empty string after the
            // delay.
            Text = "";
        }
    }
}
