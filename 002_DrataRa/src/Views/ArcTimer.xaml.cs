// Timer of a real-time test: counts the seconds up, or down from TestDuration when it is a countdown, and shows them.
using System.Windows;
using System.Windows.Threading;
using DrataRa.Interfaces.Views;

namespace DrataRa.Views;

public partial class ArcTimer : DesertUserControl, ITestTimer
{
    public static readonly DependencyProperty TestDurationProperty = DependencyProperty.Register(
        nameof(TestDuration), typeof(int), typeof(ArcTimer), new PropertyMetadata(0));

    /// <summary>
    /// A DispatcherTimer raises Tick on the UI thread, so the handler can write timerLabel
    /// directly.
    /// </summary>
    private readonly DispatcherTimer _timer = new() { Interval = TimeSpan.FromSeconds(1) };
    private int _elapsedSeconds;

    public ArcTimer()
    {
        InitializeComponent();
        _timer.Tick += (_, _) =>
        {
            _elapsedSeconds++;
            ShowTime();
            // The stop check comes after ShowTime, so the last value is shown first. With
            // TestDuration 30 in countdown mode, tick 30 shows 0 and then stops the timer. A
            // count-up timer never stops itself.
            if (IsCountdownTimer && _elapsedSeconds >= TestDuration)
                PauseTimer();
        };
    }

    public int TestDuration
    {
        get => (int)GetValue(TestDurationProperty);
        set => SetValue(TestDurationProperty, value);
    }

    public bool IsRunning => _timer.IsEnabled;

    public bool IsCountdownTimer { get; set; }

    public void ChangeTimerLabel(string text) => timerLabel.Text = text;

    public void StartAnimation() => arc.Visibility = Visibility.Visible;

    public void StopAnimation() => arc.Visibility = Visibility.Hidden;

    /// <summary>
    /// Each start resets to zero. PauseTimer keeps the count, but a later StartTimer discards it,
    /// so there is no resume.
    /// </summary>
    public void StartTimer()
    {
        _elapsedSeconds = 0;
        ShowTime();
        _timer.Start();
    }

    public void PauseTimer() => _timer.Stop();

    /// <summary>
    /// Math.Max keeps the countdown at 0 if ticks go past TestDuration.
    /// </summary>
    private void ShowTime() =>
        timerLabel.Text = (IsCountdownTimer ? Math.Max(0, TestDuration - _elapsedSeconds) : _elapsedSeconds).ToString();
}
