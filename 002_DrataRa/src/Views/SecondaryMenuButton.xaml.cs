/*
 * Code-behind for a settings-menu entry that records which SettingsMenuItem it stands for and
 * recolors itself on selection. When selected it shows a primary background with white text, and
 * when deselected a first-gray background with primary-colored text.
 */
using System.Windows;
using System.Windows.Media;
using DrataRa.Enums;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for SecondaryMenuButton.xaml
    /// </summary>
    public partial class SecondaryMenuButton : BaseDesertSecondaryMenuButton
    {
        /// <summary>
        /// Defaults to SettingsMenuItem.GENERAL, so every button that does not set MenuItem reports
        /// that value.
        /// </summary>
        public static readonly DependencyProperty MenuItemProperty =
            DependencyProperty.Register("MenuItem", typeof(SettingsMenuItem), typeof(SecondaryMenuButton), new PropertyMetadata(SettingsMenuItem.GENERAL));


        public SecondaryMenuButton()
        {
            InitializeComponent();
        }

        static SecondaryMenuButton()
        {
            // Each subclass of BaseDesertSecondaryMenuButton overrides IsSelected for its own
            // type, which is why this button and FilterButton can use different unselected colors.
            IsSelectedProperty.OverrideMetadata(typeof(SecondaryMenuButton), new PropertyMetadata(false, OnSelectedChange));
        }
        public SettingsMenuItem MenuItem
        {
            get { return (SettingsMenuItem)GetValue(MenuItemProperty); }
            set { SetValue(MenuItemProperty, value); }
        }

        static void OnSelectedChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SecondaryMenuButton button = d as SecondaryMenuButton;
            if (button != null)
            {
                if (e.NewValue is bool isSelected)
                {
                    if (isSelected)
                    {
                        button.ButtonBackground = ResourcesUtility.PrimaryBrush;
                        button.ButtonTextForeground = Brushes.White;
                    }
                    else
                    {
                        button.ButtonBackground = ResourcesUtility.FirstGrayBrush;
                        button.ButtonTextForeground = ResourcesUtility.PrimaryBrush;
                    }
                }
            }
        }
    }
}
