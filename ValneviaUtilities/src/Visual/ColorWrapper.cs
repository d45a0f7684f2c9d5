// A colour that both the WPF views and the chart libraries read: its four channels, as a WPF colour and as a brush.
// It keeps only the channels, so building it from a System.Drawing colour needs no WPF.
namespace ValneviaUtilities.Visual;

public class ColorWrapper
{
    public ColorWrapper(System.Windows.Media.Color color) : this(color.A, color.R, color.G, color.B)
    {
    }

    public ColorWrapper(System.Drawing.Color color) : this(color.A, color.R, color.G, color.B)
    {
    }

    private ColorWrapper(byte alpha, byte red, byte green, byte blue)
    {
        Alpha = alpha;
        Red = red;
        Green = green;
        Blue = blue;
    }

    public byte Alpha { get; }
    public byte Red { get; }
    public byte Green { get; }
    public byte Blue { get; }

    public System.Windows.Media.Color MediaColor => System.Windows.Media.Color.FromArgb(Alpha, Red, Green, Blue);

    public System.Windows.Media.SolidColorBrush Brush => new(MediaColor);
}
