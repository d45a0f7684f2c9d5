/*
 * Wraps the RoundedProgressBar named progBar and exposes a value, a caption and two brushes as
 * dependency properties. Each time the value changes, the change callback picks progBar's
 * foreground from the two brushes. The brushes are read only at that moment, so setting a new
 * brush recolours the bar only at the next value change. WPF does not call the callback for the
 * default 0.0, so the bar keeps its own foreground until a value is first set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DrataRa.Views.Calibrations.Elements;

/// <summary>
/// Interaction logic for CalibrationProgressBar.xaml
/// </summary>
public partial class CalibrationProgressBar : UserControl
{
    public static DependencyProperty ProgressBarValueProperty =
        DependencyProperty.Register(nameof(ProgressBarValue), typeof(double),
        typeof(CalibrationProgressBar), new PropertyMetadata(0.0, OnProgressBarValueChanged));
    public double ProgressBarValue
    {
        get => (double)GetValue(ProgressBarValueProperty);
        set => SetValue(ProgressBarValueProperty, value);
    }

    /// <summary>
    /// Example: 99.9 gives UnfilledBrush, while 100 or 250 gives FilledBrush; values are not
    /// clamped.
    /// </summary>
    private static void OnProgressBarValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is CalibrationProgressBar control)
        {
            if (e.NewValue is double newValue)
            {
                if (newValue >= 100)
                {
                    control.progBar.Foreground = control.FilledBrush;
                }
                else
                {
                    control.progBar.Foreground = control.UnfilledBrush;
                }
            }
        }
    }

    public static DependencyProperty TextProperty =
        DependencyProperty.Register(nameof(Text), typeof(string),
        typeof(CalibrationProgressBar), new PropertyMetadata(""));
    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public static DependencyProperty UnfilledBrushProperty =
        DependencyProperty.Register(nameof(UnfilledBrush), typeof(System.Windows.Media.Brush),
        typeof(CalibrationProgressBar), new UIPropertyMetadata(Brushes.Gray));
    public System.Windows.Media.Brush UnfilledBrush
    {
        get => (System.Windows.Media.Brush)GetValue(UnfilledBrushProperty);
        set => SetValue(UnfilledBrushProperty, value);
    }

    /// <summary>
    /// The default brush is looked up once, when the static fields are initialised, and every
    /// instance shares it unless FilledBrush is set.
    /// </summary>
    public static DependencyProperty FilledBrushProperty =
        DependencyProperty.Register(nameof(FilledBrush), typeof(System.Windows.Media.Brush),
        typeof(CalibrationProgressBar), new UIPropertyMetadata(ResourcesUtility.GetBrush("CalibrationProgressBarBrush")));
    public System.Windows.Media.Brush FilledBrush
    {
        get => (System.Windows.Media.Brush)GetValue(FilledBrushProperty);
        set => SetValue(FilledBrushProperty, value);
    }

    public CalibrationProgressBar()
    {
        // Creates progBar, which the value callback writes to.
        InitializeComponent();
    }
}
