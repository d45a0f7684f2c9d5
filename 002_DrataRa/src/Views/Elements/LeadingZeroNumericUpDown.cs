// Whole-number field with up/down spin (arrow keys and mouse wheel when AllowSpin), kept between Minimum and Maximum,
// stepping by Interval and written with a leading zero (05).
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DrataRa.Views.Elements;

public class LeadingZeroNumericUpDown : TextBox
{
    /// <summary>
    /// Value binds two-way by default. The coerce callback clamps every incoming value before it is
    /// stored, and the change callback then rewrites Text. For example, with Minimum 0 and Maximum
    /// 99, setting 120 stores 99 and shows "99". Minimum and Maximum have no callbacks, so changing
    /// them later does not re-clamp the stored Value.
    /// </summary>
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
        nameof(Value), typeof(int), typeof(LeadingZeroNumericUpDown),
        new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, _) => ((LeadingZeroNumericUpDown)d).ShowValue(), (d, v) => ((LeadingZeroNumericUpDown)d).Clamp((int)v)));
    public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(int), typeof(LeadingZeroNumericUpDown), new PropertyMetadata(0));
    public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(int), typeof(LeadingZeroNumericUpDown), new PropertyMetadata(99));
    public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register(nameof(Interval), typeof(int), typeof(LeadingZeroNumericUpDown), new PropertyMetadata(1));
    /// <summary>
    /// Setting DefaultValue assigns it to Value, so it is clamped against the limits in force at
    /// that moment. It fires only on a change, so leaving DefaultValue at 0 assigns nothing.
    /// </summary>
    public static readonly DependencyProperty DefaultValueProperty = DependencyProperty.Register(nameof(DefaultValue), typeof(int), typeof(LeadingZeroNumericUpDown), new PropertyMetadata(0, (d, e) => ((LeadingZeroNumericUpDown)d).Value = (int)e.NewValue));
    public static readonly DependencyProperty StandardValueProperty = DependencyProperty.Register(nameof(StandardValue), typeof(int), typeof(LeadingZeroNumericUpDown), new PropertyMetadata(0));
    public static readonly DependencyProperty AllowSpinProperty = DependencyProperty.Register(nameof(AllowSpin), typeof(bool), typeof(LeadingZeroNumericUpDown), new PropertyMetadata(true));

    public int Value { get => (int)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
    public int Minimum { get => (int)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
    public int Maximum { get => (int)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
    public int Interval { get => (int)GetValue(IntervalProperty); set => SetValue(IntervalProperty, value); }
    public int DefaultValue { get => (int)GetValue(DefaultValueProperty); set => SetValue(DefaultValueProperty, value); }
    /// <summary>The value the field goes back to when what is typed is no number.</summary>
    public int StandardValue { get => (int)GetValue(StandardValueProperty); set => SetValue(StandardValueProperty, value); }
    public bool AllowSpin { get => (bool)GetValue(AllowSpinProperty); set => SetValue(AllowSpinProperty, value); }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        // Up adds Interval and Down subtracts it. For example, with Value 98 and Interval 5, Up
        // asks for 103, which is stored as 99. Marking the key handled keeps the TextBox from
        // moving the caret.
        if (AllowSpin && (e.Key == Key.Up || e.Key == Key.Down))
        {
            Value += e.Key == Key.Up ? Interval : -Interval;
            e.Handled = true;
        }
        base.OnPreviewKeyDown(e);
    }

    protected override void OnMouseWheel(MouseWheelEventArgs e)
    {
        if (AllowSpin)
        {
            // Only the sign of Delta counts, so each wheel event steps by exactly one Interval,
            // whatever the size of the scroll.
            Value += e.Delta > 0 ? Interval : -Interval;
            e.Handled = true;
        }
        base.OnMouseWheel(e);
    }

    protected override void OnLostFocus(RoutedEventArgs e)
    {
        // The typed text is parsed with the current culture. Empty text, letters or a number
        // beyond the int range fall back to StandardValue, which is clamped like any other value.
        Value = int.TryParse(Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out int typed) ? typed : StandardValue;
        // This call is needed because no change callback runs when the parsed value equals the
        // stored one. For example, with 99 stored, typing "150" clamps to 99 again, and without
        // this call "150" would stay on screen.
        ShowValue();
        base.OnLostFocus(e);
    }

    /// <summary>
    /// Math.Min is applied first and Math.Max last, so if Minimum were above Maximum, Minimum would
    /// win.
    /// </summary>
    private object Clamp(int value) => Math.Max(Minimum, Math.Min(Maximum, value));

    /// <summary>
    /// The "00" format pads to at least two digits: 5 gives "05", 123 gives "123" and -3 gives
    /// "-03".
    /// </summary>
    private void ShowValue() => Text = Value.ToString("00", CultureInfo.CurrentCulture);
}
