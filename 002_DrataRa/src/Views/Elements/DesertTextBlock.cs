// Text block of the Desert screens: Pressure marks the text as emphasised (bold); TextWidth caps the width it wraps at.
using System.Windows;
using System.Windows.Controls;

namespace DrataRa.Views.Elements;

/// <summary>
/// Wrapping is switched on in the constructor so that a TextWidth cap breaks long text into lines
/// rather than leaving it on one line.
/// </summary>
public class DesertTextBlock : TextBlock
{
    /// <summary>
    /// The change callback writes FontWeight directly: true gives Bold, false gives Normal. It runs
    /// only on a change, so a block that never sets Pressure keeps the FontWeight it inherits or
    /// gets from a style.
    /// </summary>
    public static readonly DependencyProperty PressureProperty = DependencyProperty.Register(
        nameof(Pressure), typeof(bool), typeof(DesertTextBlock),
        new PropertyMetadata(false, (d, e) => ((DesertTextBlock)d).FontWeight = (bool)e.NewValue ? FontWeights.Bold : FontWeights.Normal));

    /// <summary>
    /// The callback copies each new TextWidth into MaxWidth. The default of positive infinity is
    /// never copied, so MaxWidth keeps its own default until TextWidth is set.
    /// </summary>
    public static readonly DependencyProperty TextWidthProperty = DependencyProperty.Register(
        nameof(TextWidth), typeof(double), typeof(DesertTextBlock),
        new PropertyMetadata(double.PositiveInfinity, (d, e) => ((DesertTextBlock)d).MaxWidth = (double)e.NewValue));

    public DesertTextBlock()
    {
        TextWrapping = TextWrapping.Wrap;
    }

    public bool Pressure { get => (bool)GetValue(PressureProperty); set => SetValue(PressureProperty, value); }
    public double TextWidth { get => (double)GetValue(TextWidthProperty); set => SetValue(TextWidthProperty, value); }
}
