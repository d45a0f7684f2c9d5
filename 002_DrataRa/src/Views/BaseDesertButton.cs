// Base of the Desert buttons (DesertImagelessButton, DesertImageButton, DesertHorizontalButton...): the text, image and
// colours the pages set, pushed onto the Border, Image and TextBlock each subclass hands over after InitializeComponent.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DrataRa.Views;

/// <summary>
/// Every property change callback, and every part setter, calls Apply. A page value set before the
/// subclass hands over its parts is therefore not lost: it is pushed when the part arrives.
/// </summary>
public class BaseDesertButton : CommandUserControl
{
    /// <summary>
    /// The defaults are an empty text, no image, a zero margin, black text and a transparent
    /// background.
    /// </summary>
    public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register(
        nameof(ButtonText), typeof(string), typeof(BaseDesertButton), new PropertyMetadata("", (d, _) => ((BaseDesertButton)d).Apply()));

    public static readonly DependencyProperty ButtonImageSourceProperty = DependencyProperty.Register(
        nameof(ButtonImageSource), typeof(ImageSource), typeof(BaseDesertButton), new PropertyMetadata(null, (d, _) => ((BaseDesertButton)d).Apply()));

    public static readonly DependencyProperty ButtonImageMarginProperty = DependencyProperty.Register(
        nameof(ButtonImageMargin), typeof(Thickness), typeof(BaseDesertButton), new PropertyMetadata(new Thickness(0), (d, _) => ((BaseDesertButton)d).Apply()));

    public static readonly DependencyProperty ButtonTextForegroundProperty = DependencyProperty.Register(
        nameof(ButtonTextForeground), typeof(Brush), typeof(BaseDesertButton), new PropertyMetadata(Brushes.Black, (d, _) => ((BaseDesertButton)d).Apply()));

    public static readonly DependencyProperty ButtonBackgroundProperty = DependencyProperty.Register(
        nameof(ButtonBackground), typeof(Brush), typeof(BaseDesertButton), new PropertyMetadata(Brushes.Transparent, (d, _) => ((BaseDesertButton)d).Apply()));

    /// <summary>
    /// These fields stay null until a subclass assigns them through the protected setters, and
    /// Apply skips any part that is still null.
    /// </summary>
    private Border _externalBorder;
    private TextBlock _text;
    private Image _buttonImage;

    /// <summary>
    /// Assigning a part immediately copies the current property values onto it.
    /// </summary>
    public Border ExternalBorder { get => _externalBorder; protected set { _externalBorder = value; Apply(); } }
    public TextBlock Text { get => _text; protected set { _text = value; Apply(); } }
    public Image ButtonImage { get => _buttonImage; protected set { _buttonImage = value; Apply(); } }

    public string ButtonText { get => (string)GetValue(ButtonTextProperty); set => SetValue(ButtonTextProperty, value); }
    public ImageSource ButtonImageSource { get => (ImageSource)GetValue(ButtonImageSourceProperty); set => SetValue(ButtonImageSourceProperty, value); }
    public Thickness ButtonImageMargin { get => (Thickness)GetValue(ButtonImageMarginProperty); set => SetValue(ButtonImageMarginProperty, value); }
    public Brush ButtonTextForeground { get => (Brush)GetValue(ButtonTextForegroundProperty); set => SetValue(ButtonTextForegroundProperty, value); }
    public Brush ButtonBackground { get => (Brush)GetValue(ButtonBackgroundProperty); set => SetValue(ButtonBackgroundProperty, value); }

    /// <summary>
    /// Each call rewrites every value on every assigned part, not only the property that changed.
    /// That costs little and keeps all parts consistent whatever the order of assignment.
    /// </summary>
    private void Apply()
    {
        if (_text != null)
        {
            _text.Text = ButtonText;
            _text.Foreground = ButtonTextForeground;
        }
        if (_buttonImage != null)
        {
            _buttonImage.Source = ButtonImageSource;
            _buttonImage.Margin = ButtonImageMargin;
        }
        if (_externalBorder != null)
            _externalBorder.Background = ButtonBackground;
    }
}
