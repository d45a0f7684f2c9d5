/*
 * Image-only button: it exposes its image, while ExternalBorder and Text stay null.
 */
using System.Windows.Controls;
using System.Windows.Markup;

namespace DrataRa.Views;

public partial class DesertImageButton
{
    public DesertImageButton()
    {
        InitializeComponent();
        ExternalBorder = null;
        ButtonImage = buttonImage;
        Text = null;
    }
}
