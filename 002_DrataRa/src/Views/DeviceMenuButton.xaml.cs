// Entry of the device menu: a secondary menu button with an image, standing for one DeviceMenuItem.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DrataRa.Enums;

namespace DrataRa.Views;

public partial class DeviceMenuButton : BaseDesertSecondaryMenuButton
{
    public static readonly DependencyProperty MenuItemProperty = DependencyProperty.Register(
        nameof(MenuItem), typeof(DeviceMenuItem), typeof(DeviceMenuButton), new PropertyMetadata(default(DeviceMenuItem)));

    public static readonly DependencyProperty ButtonImageSourceProperty = DependencyProperty.Register(
        nameof(ButtonImageSource), typeof(ImageSource), typeof(DeviceMenuButton), new PropertyMetadata(null));

    public DeviceMenuButton()
    {
        InitializeComponent();
    }

    /// <summary>What the menu does when this entry is clicked (the entry is the sender).</summary>
    public MouseButtonEventHandler Click { get; set; }

    public DeviceMenuItem MenuItem { get => (DeviceMenuItem)GetValue(MenuItemProperty); set => SetValue(MenuItemProperty, value); }
    public ImageSource ButtonImageSource { get => (ImageSource)GetValue(ButtonImageSourceProperty); set => SetValue(ButtonImageSourceProperty, value); }

    protected override void OnLeftClick(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
        base.OnLeftClick(sender, mouseButtonEventArgs);
        if (IsButtonEnabled)
            Click?.Invoke(this, mouseButtonEventArgs);
    }
}
