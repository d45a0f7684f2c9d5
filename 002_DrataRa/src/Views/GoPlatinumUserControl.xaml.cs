/*
 * Code-behind for a fixed-size upgrade banner with a crown icon and a title. It only adds the
 * IsCloseButtonVisible dependency property.
 */
using System.Windows;

namespace DrataRa.Views;
/// <summary>
/// Interaction logic for GoPlatinumUserControl.xaml
/// </summary>
public partial class GoPlatinumUserControl : DesertUserControl
{
    /// <summary>
    /// Defaults to true, so the value stays true unless a parent or a binding sets it to false.
    /// </summary>
    public static readonly DependencyProperty IsCloseButtonVisibleProperty = DependencyProperty.Register(
        "IsCloseButtonVisible", typeof(bool), typeof(GoPlatinumUserControl), new PropertyMetadata(true));

    public GoPlatinumUserControl()
    {
        InitializeComponent();
    }

    public bool IsCloseButtonVisible
    {
        get => (bool)GetValue(IsCloseButtonVisibleProperty);
        set => SetValue(IsCloseButtonVisibleProperty, value);
    }
}
