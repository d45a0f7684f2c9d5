/*
 * Text box with a placeholder that debounces typing. Each text change cancels the pending wait
 * and, if a callback is set, starts a new one. After 250 ms with no newer change, the callback
 * gets the current text on the main thread. An optional spinner shows while the user types, and a
 * clear button empties the text.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ValneviaUtilities;

namespace DrataRa.Views;

/// <summary>
///     Interaction logic for PlaceholderTextBox.xaml
/// </summary>
public partial class PlaceholderTextBox : BasePlaceholderTextBox
{
    /// <summary>
    /// Command exposed for a button in the control's template, along with its parameter.
    /// </summary>
    public static readonly DependencyProperty ButtonCommandProperty =
        DependencyProperty.Register(nameof(ButtonCommand), typeof(ICommand), typeof(PlaceholderTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

    public static readonly DependencyProperty ButtonCommandParameterProperty =
        DependencyProperty.Register(nameof(ButtonCommandParameter), typeof(object), typeof(PlaceholderTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

    /// <summary>
    /// Receives the text once typing has paused. When it is null, no delay or callback happens.
    /// </summary>
    public static readonly DependencyProperty CallbackAfterTimerProperty =
        DependencyProperty.Register(nameof(CallbackAfterTimer), typeof(Action<string>), typeof(PlaceholderTextBox),
            new PropertyMetadata(null));

    public static readonly DependencyProperty ShowSpinnerWhileWritingProperty =
        DependencyProperty.Register(nameof(ShowSpinnerWhileWriting), typeof(bool), typeof(PlaceholderTextBox),
            new PropertyMetadata(false));

    /// <summary>
    /// Holds the token source of the latest pending callback. A new text change cancels it so that
    /// older waits drop out.
    /// </summary>
    private CancellationTokenSource? cancellationTokenSource;

    public PlaceholderTextBox()
    {
        InitializeComponent();

        TextChanged += PlaceholderTextBox_TextChanged;
    }

    private void ClearButton_Click(object sender, RoutedEventArgs e)
    {
        // Setting Text raises TextChanged, so clearing also runs the callback logic, with no delay
        // because the text is empty.
        Text = "";
    }

    internal Viewbox? SpinnerViewBox
    {
        // Looks up the named element in the applied template; returns null if it isn't found or
        // isn't a Viewbox.
        get { return Template.FindName("SpinnerViewbox", this) as Viewbox; }
    }

    public ICommand ButtonCommand
    {
        get { return (ICommand)GetValue(ButtonCommandProperty); }
        set { SetValue(ButtonCommandProperty, value); }
    }

    public object ButtonCommandParameter
    {
        get { return GetValue(ButtonCommandParameterProperty); }
        set { SetValue(ButtonCommandParameterProperty, value); }
    }

    public Action<string>? CallbackAfterTimer
    {
        get { return (Action<string>)GetValue(CallbackAfterTimerProperty); }
        set { SetValue(CallbackAfterTimerProperty, value); }
    }

    public bool ShowSpinnerWhileWriting
    {
        get { return (bool)GetValue(ShowSpinnerWhileWritingProperty); }
        set { SetValue(ShowSpinnerWhileWritingProperty, value); }
    }

    /// <summary>
    /// Example: typing "a" then "ab" within 250 ms cancels the first handler's token, so only "ab"
    /// reaches the callback.
    /// </summary>
    private async void PlaceholderTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (ShowSpinnerWhileWriting)
        {
            if (string.IsNullOrEmpty(Text))
            {
                SpinnerViewBox!.Visibility = Visibility.Hidden;
            }
            else
            {
                SpinnerViewBox!.Visibility = Visibility.Visible;
            }
        }

        // Interrompi l'azione se già in corso
        cancellationTokenSource?.Cancel();

        // Se esiste un callback, avvialo con un timer
        if (CallbackAfterTimer is not null)
        {
            cancellationTokenSource = new CancellationTokenSource();
            // Keeps a local copy so the check after the await uses this call's token, even if a
            // later change has replaced the field.
            CancellationTokenSource? currentToken = cancellationTokenSource;

            // Empty text skips the delay, so clearing fires the callback at once with "".
            if (!string.IsNullOrEmpty(Text))
            {
                await Task.Delay(250);
            }

            // Verifica se l'azione non è stata annullata
            if (currentToken is not null && !currentToken.IsCancellationRequested)
            {
                // Text is read when the delegate runs, not captured when the change happened.
                AsyncUtility.DoOnMainThread(() => { CallbackAfterTimer?.Invoke(Text); });
            }

            // The spinner is hidden after the wait whether or not this call was cancelled.
            SpinnerViewBox!.Visibility = Visibility.Hidden;
        }
    }
}
