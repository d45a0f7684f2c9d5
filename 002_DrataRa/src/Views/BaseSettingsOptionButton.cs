/*
 * Base for settings buttons: it exposes styling dependency properties with defaults and swaps
 * colours on hover. Derived controls assign ExternalBorder and optionally Text. On mouse enter the
 * border takes the main brush and the text turns white. On mouse leave both return to whatever
 * ButtonBackground and ButtonTextForeground hold at that moment. Disabling the control fades it to
 * quarter opacity.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DrataRa.Views;

public class BaseSettingsOptionButton : DesertUserControl
{
    /// <summary>
    /// Assigned by the derived control through the protected setter. The hover handlers use it
    /// without a null check, so it must be set before the pointer can reach the control.
    /// </summary>
    public Border ExternalBorder { get; protected set; } = null!;
    /// <summary>
    /// Optional: both hover handlers skip the foreground change when this is still null.
    /// </summary>
    public TextBlock Text { get; protected set; } = null!;

    public string ButtonText
    {
        get => (string)GetValue(ButtonTextProperty);
        set => SetValue(ButtonTextProperty, value);
    }

    public CornerRadius BorderCornerRadius
    {
        get => (CornerRadius)GetValue(BorderCornerRadiusProperty);
        set => SetValue(BorderCornerRadiusProperty, value);
    }

    public double ButtonTextSize
    {
        get => (double)GetValue(ButtonTextSizeProperty);
        set => SetValue(ButtonTextSizeProperty, value);
    }

    public Brush ButtonBackground
    {
        get => (Brush)GetValue(ButtonBackgroundProperty);
        set => SetValue(ButtonBackgroundProperty, value);
    }

    public double ButtonShadowOpacity
    {
        get => (double)GetValue(ButtonShadowOpacityProperty);
        set => SetValue(ButtonShadowOpacityProperty, value);
    }

    public Brush ButtonTextForeground
    {
        get => (Brush)GetValue(ButtonTextForegroundProperty);
        set => SetValue(ButtonTextForegroundProperty, value);
    }
    
    public Thickness ButtonBorderThickness
    {
        get => (Thickness)GetValue(ButtonBorderThicknessProperty);
        set => SetValue(ButtonBorderThicknessProperty, value);
    }

    /// <summary>
    /// Static, so every instance shares these two defaults. CloneCurrentValue gives copies that are
    /// separate from the resource brushes they come from.
    /// </summary>
    private static readonly Brush defaultBackgroundBrush = ResourcesUtility.FirstGrayBrush.CloneCurrentValue();
    private static readonly Brush defaultTextForegroundBrush = ResourcesUtility.SixthGrayBrush.CloneCurrentValue();
    
    public static readonly DependencyProperty ButtonTextProperty
        = DependencyProperty.Register("ButtonText", typeof(string), typeof(BaseSettingsOptionButton),
            new PropertyMetadata(""));

    public static readonly DependencyProperty BorderCornerRadiusProperty
        = DependencyProperty.Register("BorderCornerRadius", typeof(CornerRadius), typeof(BaseSettingsOptionButton),
            new PropertyMetadata(new CornerRadius(11)));

    public static readonly DependencyProperty ButtonTextSizeProperty
        = DependencyProperty.Register("ButtonTextSize", typeof(double), typeof(BaseSettingsOptionButton), new PropertyMetadata(14d));

    public static readonly DependencyProperty ButtonBackgroundProperty
        = DependencyProperty.Register("ButtonBackground", typeof(Brush), typeof(BaseSettingsOptionButton),
            new PropertyMetadata(defaultBackgroundBrush));

    public static readonly DependencyProperty ButtonShadowOpacityProperty
        = DependencyProperty.Register("ButtonShadowOpacity", typeof(double), typeof(BaseSettingsOptionButton), new PropertyMetadata(0d));

    public static readonly DependencyProperty ButtonTextForegroundProperty
        = DependencyProperty.Register("ButtonTextForeground", typeof(Brush), typeof(BaseSettingsOptionButton),
            new PropertyMetadata(defaultTextForegroundBrush));

    public static readonly DependencyProperty ButtonBorderThicknessProperty
        = DependencyProperty.Register("ButtonBorderThickness", typeof(Thickness), typeof(BaseSettingsOptionButton), new PropertyMetadata(new Thickness(1)));

    public BaseSettingsOptionButton()
    {
        // Hover colours are fixed and do not come from any dependency property, so callers cannot
        // restyle them.
        MouseEnter += (a, b) =>
        {
            ExternalBorder.Background = ResourcesUtility.MainBrush;

            if (Text != null)
            {
                Text.Foreground = Brushes.White;
            }
        };

        MouseLeave += (a, b) =>
        {
            // Reads the dependency properties at leave time, so a background or foreground set
            // after construction is the one that gets restored.
            ExternalBorder.Background = ButtonBackground;

            if (Text != null)
            {
                Text.Foreground = ButtonTextForeground;
            }
        };

        // Only a bool NewValue is acted on: true gives full opacity and false gives 0.25.
        IsEnabledChanged += (o, e) =>
        {
            if (e.NewValue is bool b)
            {
                if (b)
                {
                    Opacity = 1;
                }
                else
                {
                    Opacity = 0.25;
                }
            }
        };

        Cursor = Cursors.Hand;
    }
}
