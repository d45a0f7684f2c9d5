/*
 * Left-centered variant that, once its XAML loads, exposes its border, image and text elements.
 */
namespace DrataRa.Views;

public partial class DesertLeftCenteredHorizontalButton
{
    public DesertLeftCenteredHorizontalButton()
    {
        InitializeComponent();
        ExternalBorder = externalBorder;
        ButtonImage = buttonImage;
        Text = text;
    }
}
