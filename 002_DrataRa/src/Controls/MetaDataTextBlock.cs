// Text block whose digits and letters can use a second font (SecondFontFamily); Pressure shows the text bold.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DrataRa.Controls;

/// <summary>
/// Both properties act only through change callbacks that write TextBlock's own FontFamily and
/// FontWeight.
/// </summary>
public class MetaDataTextBlock : TextBlock
{
    /// <summary>
    /// Only a non-null FontFamily is copied; setting null leaves the previous font in place.
    /// </summary>
    public static readonly DependencyProperty SecondFontFamilyProperty = DependencyProperty.Register(
        nameof(SecondFontFamily), typeof(FontFamily), typeof(MetaDataTextBlock),
        new PropertyMetadata(null, (d, e) => { if (e.NewValue is FontFamily f) ((MetaDataTextBlock)d).FontFamily = f; }));

    /// <summary>
    /// True sets Bold, false Normal. The callback fires only on change, so the default false leaves
    /// FontWeight untouched.
    /// </summary>
    public static readonly DependencyProperty PressureProperty = DependencyProperty.Register(
        nameof(Pressure), typeof(bool), typeof(MetaDataTextBlock),
        new PropertyMetadata(false, (d, e) => ((MetaDataTextBlock)d).FontWeight = (bool)e.NewValue ? FontWeights.Bold : FontWeights.Normal));

    /// <summary>
    /// Bindings and XAML set the dependency property directly, bypassing these wrappers, so
    /// behaviour must stay in the callbacks.
    /// </summary>
    public FontFamily SecondFontFamily { get => (FontFamily)GetValue(SecondFontFamilyProperty); set => SetValue(SecondFontFamilyProperty, value); }
    public bool Pressure { get => (bool)GetValue(PressureProperty); set => SetValue(PressureProperty, value); }
}
