// Entry of the settings menu: a secondary menu button with an image, standing for one SettingsMenuItem.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DrataRa.Enums;

namespace DrataRa.Views;

public partial class SettingsMenuButton : BaseDesertSecondaryMenuButton
{
    public static readonly DependencyProperty MenuItemProperty = DependencyProperty.Register(
        nameof(MenuItem), typeof(SettingsMenuItem), typeof(SettingsMenuButton), new PropertyMetadata(default(SettingsMenuItem)));

    public static readonly DependencyProperty ButtonImageSourceProperty = DependencyProperty.Register(
        nameof(ButtonImageSource), typeof(ImageSource), typeof(SettingsMenuButton), new PropertyMetadata(null));

    public SettingsMenuButton()
    {
        InitializeComponent();
    }

    /// <summary>What the menu does when this entry is clicked (the entry is the sender).</summary>
    public MouseButtonEventHandler Click { get; set; }

    public SettingsMenuItem MenuItem { get => (SettingsMenuItem)GetValue(MenuItemProperty); set => SetValue(MenuItemProperty, value); }
    public ImageSource ButtonImageSource { get => (ImageSource)GetValue(ButtonImageSourceProperty); set => SetValue(ButtonImageSourceProperty, value); }

    public TextBlock Text => text;

    protected override void OnLeftClick(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
        base.OnLeftClick(sender, mouseButtonEventArgs);
        if (IsButtonEnabled)
            Click?.Invoke(this, mouseButtonEventArgs);
    }
}
