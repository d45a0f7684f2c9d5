/*
 * Horizontal button variant that adds a ButtonTextWrapping property, which defaults to NoWrap, and
 * gives its image a default 20-unit left margin. Once its XAML loads, it exposes its border, image
 * and text elements.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrataRa.Views;

public partial class DesertHorizontalButton
{
    public static readonly DependencyProperty ButtonTextWrappingProperty;

    static DesertHorizontalButton()
    {
        ButtonTextWrappingProperty =
            DependencyProperty.Register(
                "ButtonTextWrapping",
                typeof(TextWrapping),
                typeof(DesertHorizontalButton),
                new PropertyMetadata(TextWrapping.NoWrap));

        // OverrideMetadata changes the default only for this type, so other button types keep
        // their own margin.
        BaseDesertButton.ButtonImageMarginProperty.OverrideMetadata(
            typeof(DesertHorizontalButton),
            new PropertyMetadata(new Thickness(20.0, 0.0, 0.0, 0.0)));
    }

    public DesertHorizontalButton()
    {
        InitializeComponent();
        // This must follow InitializeComponent, because the named fields are null until the XAML
        // loads.
        ExternalBorder = externalBorder;
        ButtonImage = buttonImage;
        Text = text;
    }

    public TextWrapping ButtonTextWrapping
    {
        get { return (TextWrapping)GetValue(ButtonTextWrappingProperty); }
        set { SetValue(ButtonTextWrappingProperty, value); }
    }
}
