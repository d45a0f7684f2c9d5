// Progress bar with rounded ends (CornerRadius), as the calibration screens show it.
using System.Windows;
using System.Windows.Controls;

namespace DrataRa.Views.Elements.ProgressBars;

public class RoundedProgressBar : ProgressBar
{
    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
        nameof(CornerRadius), typeof(CornerRadius), typeof(RoundedProgressBar), new PropertyMetadata(new CornerRadius(8)));

    public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
}
