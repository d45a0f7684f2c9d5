/*
 * Adds a settings-menu identity, MenuItem, to the base menu button and gives it selection colours.
 * The static constructor registers MenuItem and attaches a change callback to the inherited
 * IsSelected property, limited to this subclass.
 */
using System.Windows;
using System.Windows.Media;
using DrataRa.Enums;
using DrataRa.Views;

namespace DrataRa.Views;

public partial class SecondaryMenuButton : BaseDesertSecondaryMenuButton
{
    public static readonly DependencyProperty MenuItemProperty;

    public SecondaryMenuButton()
    {
        InitializeComponent();
    }

    public DrataRa.Enums.SettingsMenuItem MenuItem
    {
        get => (DrataRa.Enums.SettingsMenuItem)GetValue(MenuItemProperty);
        set => SetValue(MenuItemProperty, value);
    }

    static SecondaryMenuButton()
    {
        MenuItemProperty = DependencyProperty.Register("MenuItem", typeof(DrataRa.Enums.SettingsMenuItem),
            typeof(SecondaryMenuButton),
            new PropertyMetadata(DrataRa.Enums.SettingsMenuItem.Equipment));
        // The callback runs only when IsSelected changes. A button that stays at the default false
        // keeps the base class's white and FifthSystemBrush colours, not the grey used after
        // deselection.
        IsSelectedProperty.OverrideMetadata(
            typeof(SecondaryMenuButton),
            new PropertyMetadata(false, OnSelectedChange));
    }

    private static void OnSelectedChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not SecondaryMenuButton { } control) return;
        if (e.NewValue is not bool b) return;
        // Deselecting sets a grey background. That stays until the next mouse leave, which applies
        // the base class's no-mouse-over brushes instead.
        if (b)
        {
            control.ButtonBackground = ResourcesUtility.PrimaryBrush;
            control.ButtonTextForeground = Brushes.White;
        }
        else
        {
            control.ButtonBackground = ResourcesUtility.FirstGrayBrush;
            control.ButtonTextForeground = ResourcesUtility.PrimaryBrush;
        }
    }
}
