/*
 * Makes a clickable menu button whose text, size, corner radius, border and colours are dependency
 * properties for its XAML template to bind to. The constructor hooks the mouse enter and leave
 * events to swap the background and text brushes, but only while IsSelected is false, so selection
 * colours set elsewhere stay put during hover. Clicks are forwarded to the CommandUserControl base
 * only when IsButtonEnabled is true. The static brushes are read from application resources once,
 * when the type is first used, so those resources must already be loaded by then.
 */
#nullable enable
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DrataRa.Views;

namespace DrataRa.Views;

public class BaseDesertSecondaryMenuButton : CommandUserControl
{
    /// <summary>
    /// Shared by ButtonBackground and defaultBackgroundNoMouseOverBrush as their default, so an
    /// unhovered, unselected button starts with the same background it returns to after a mouse
    /// leave.
    /// </summary>
    private static readonly Brush defaultBackgroundBrush = Brushes.White;
    /// <summary>
    /// Read once from application resources at type initialization. A later replacement of
    /// FifthSystemBrush in the resources does not reach this field, and MouseLeave always restores
    /// this brush for the text.
    /// </summary>
    protected static readonly Brush defaultTextForegroundBrush = ResourcesUtility.FifthSystemBrush;
    /// <summary>
    /// Plain instance fields, not dependency properties. They are read on every MouseEnter, so a
    /// new value takes effect on the next hover.
    /// </summary>
    public Brush defaultBackgroundMouseOverBrush = ResourcesUtility.PrimaryBrush;
    public Brush defaultForegroundMouseOverBrush = Brushes.White;

    public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register(
        "ButtonText", typeof(string), typeof(BaseDesertSecondaryMenuButton), new PropertyMetadata(""));

    public static readonly DependencyProperty IsButtonEnabledProperty = DependencyProperty.Register(
        "IsButtonEnabled", typeof(bool), typeof(BaseDesertSecondaryMenuButton), new PropertyMetadata(true));

    /// <summary>
    /// No default is given, so IsSelected starts false. Subclasses can add a change callback
    /// through OverrideMetadata.
    /// </summary>
    public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
        "IsSelected", typeof(bool), typeof(BaseDesertSecondaryMenuButton));

    public static readonly DependencyProperty BorderCornerRadiusProperty = DependencyProperty.Register(
        "BorderCornerRadius", typeof(CornerRadius), typeof(BaseDesertSecondaryMenuButton),
        new PropertyMetadata(new CornerRadius(4)));

    public static readonly DependencyProperty ButtonTextSizeProperty = DependencyProperty.Register(
        "ButtonTextSize", typeof(double), typeof(BaseDesertSecondaryMenuButton), new PropertyMetadata(14.0));

    public static readonly DependencyProperty ButtonBackgroundProperty = DependencyProperty.Register(
        "ButtonBackground", typeof(Brush), typeof(BaseDesertSecondaryMenuButton),
        new PropertyMetadata(defaultBackgroundBrush));

    /// <summary>
    /// Holds the background that MouseLeave restores. Its default is the same white as
    /// ButtonBackground, so the two stay consistent until one is changed.
    /// </summary>
    public static readonly DependencyProperty defaultBackgroundNoMouseOverBrushProperty =
        DependencyProperty.Register(
            "defaultBackgroundNoMouseOverBrush", typeof(Brush), typeof(BaseDesertSecondaryMenuButton),
            new PropertyMetadata(defaultBackgroundBrush));

    public static readonly DependencyProperty ButtonTextForegroundProperty = DependencyProperty.Register(
        "ButtonTextForeground", typeof(Brush), typeof(BaseDesertSecondaryMenuButton),
        new PropertyMetadata(defaultTextForegroundBrush));

    public static readonly DependencyProperty ButtonBorderThicknessProperty = DependencyProperty.Register(
        "ButtonBorderThickness", typeof(Thickness), typeof(BaseDesertSecondaryMenuButton),
        new PropertyMetadata(new Thickness(0, 0, 0, 1)));

    public BaseDesertSecondaryMenuButton()
    {
        // A selected button ignores hover. Otherwise, for example, hovering a selected item would
        // replace its selection colours with the mouse-over brushes.
        MouseEnter += (_, _) =>
        {
            if (!IsSelected)
            {
                ButtonBackground = defaultBackgroundMouseOverBrush;
                ButtonTextForeground = defaultForegroundMouseOverBrush;
            }
        };
        // Restores the background from the defaultBackgroundNoMouseOverBrush property but the text
        // from the static default. A custom text colour set through ButtonTextForeground is
        // therefore lost after the first hover.
        MouseLeave += (_, _) =>
        {
            if (!IsSelected)
            {
                ButtonBackground = defaultBackgroundNoMouseOverBrush;
                ButtonTextForeground = defaultTextForegroundBrush;
            }
        };
    }

    protected override void OnLeftClick(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
        // When disabled, the click is swallowed by not calling the base handler, so nothing
        // further happens.
        if (IsButtonEnabled) base.OnLeftClick(sender, mouseButtonEventArgs);
    }

    public string ButtonText
    {
        get => (string)GetValue(ButtonTextProperty);
        set => SetValue(ButtonTextProperty, value);
    }

    public bool IsButtonEnabled
    {
        get => (bool)GetValue(IsButtonEnabledProperty);
        set => SetValue(IsButtonEnabledProperty, value);
    }

    public bool IsSelected
    {
        get => (bool)GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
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

    public Brush defaultBackgroundNoMouseOverBrush
    {
        get => (Brush)GetValue(defaultBackgroundNoMouseOverBrushProperty);
        // Assigning in code also applies the brush at once as the visible background. XAML and
        // bindings set the value through SetValue directly and skip this setter, so
        // ButtonBackground is then left unchanged until the next mouse leave.
        set
        {
            ButtonBackground = value;
            SetValue(defaultBackgroundNoMouseOverBrushProperty, value);
        }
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
}
