using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DrataRa.Enums;

namespace DrataRa.Views
{
    /// <summary>
    /// Base class for menu buttons in dratara application.
    /// </summary>
    public class BaseDesertMenuButton : CommandUserControl
    {
        // Default background and foreground brushes for the main menu button
        private static readonly Brush defaultBackgroundBrush = Brushes.White;
        private static readonly Brush defaultTextForegroundBrush = Brushes.White;

        // Dependency properties

        /// <summary>
        /// Dependency property for the main menu button's text.
        /// </summary>
        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register(nameof(ButtonText), typeof(string), typeof(BaseDesertMenuButton), new PropertyMetadata(""));

        /// <summary>
        /// Dependency property for the main menu image source.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register(nameof(ImageSource), typeof(ImageSource), typeof(BaseDesertMenuButton), new PropertyMetadata(null));

        /// <summary>
        /// Dependency property for the main menu image viewbox width.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register(nameof(ImageWidth), typeof(double), typeof(BaseDesertMenuButton), new PropertyMetadata(80d));

        /// <summary>
        /// Dependency property for the main menu image viewbox height.
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register(nameof(ImageHeight), typeof(double), typeof(BaseDesertMenuButton), new PropertyMetadata(80d));

        /// <summary>
        /// Dependency property for the main menu image margin.
        /// </summary>
        public static readonly DependencyProperty ImageMarginProperty =
            DependencyProperty.Register(nameof(ImageMargin), typeof(Thickness), typeof(BaseDesertMenuButton), new PropertyMetadata(new Thickness(0)));

        /// <summary>
        /// Dependency property for tracking whether this button is selected.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(BaseDesertMenuButton));

        /// <summary>
        /// Dependency property for the main menu button's border corner radius.
        /// </summary>
        public static readonly DependencyProperty BorderCornerRadiusProperty =
            DependencyProperty.Register(nameof(BorderCornerRadius), typeof(CornerRadius), typeof(BaseDesertMenuButton), new PropertyMetadata(new CornerRadius(11)));

        /// <summary>
        /// Dependency property for the main menu button's text size.
        /// </summary>
        public static readonly DependencyProperty ButtonTextSizeProperty =
            DependencyProperty.Register(nameof(ButtonTextSize), typeof(double), typeof(BaseDesertMenuButton), new PropertyMetadata(14d));

        /// <summary>
        /// Dependency property for the main menu button's background.
        /// </summary>
        public static readonly DependencyProperty ButtonBackgroundProperty =
            DependencyProperty.Register(nameof(ButtonBackground), typeof(Brush), typeof(BaseDesertMenuButton), new PropertyMetadata(defaultBackgroundBrush));

        /// <summary>
        /// Dependency property for the main menu button's text foreground.
        /// </summary>
        public static readonly DependencyProperty ButtonTextForegroundProperty =
            DependencyProperty.Register(nameof(ButtonTextForeground), typeof(Brush), typeof(BaseDesertMenuButton), new PropertyMetadata(defaultTextForegroundBrush));

        /// <summary>
        /// Dependency property for the main menu button's menu button item enum (used to show the selected button)
        /// </summary>
        public static readonly DependencyProperty MenuItemProperty =
            DependencyProperty.Register(nameof(MenuItem), typeof(MainMenuItem), typeof(BaseDesertMenuButton), new PropertyMetadata(MainMenuItem.UNKNOWN));


        public BaseDesertMenuButton() : base()
        {
            IsEnabledChanged += MenuButtonIsEnabledChanged;
        }

        protected override void OnLeftClick(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            base.OnLeftClick(sender, mouseButtonEventArgs);
        }

        /// <summary>
        /// Gets or sets the text displayed for the main menu button.
        /// </summary>
        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        /// <summary>
        /// Gets or sets the image source for the main menu image.
        /// </summary>
        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        /// <summary>
        /// Gets or sets the image width for the main menu image.
        /// </summary>
        public double ImageWidth
        {
            get => (double)GetValue(ImageWidthProperty);
            set => SetValue(ImageWidthProperty, value);
        }

        /// <summary>
        /// Gets or sets the image height for the main menu image.
        /// </summary>
        public double ImageHeight
        {
            get => (double)GetValue(ImageHeightProperty);
            set => SetValue(ImageHeightProperty, value);
        }

        /// <summary>
        /// Gets or sets the image margin for the main menu image.
        /// </summary>
        public Thickness ImageMargin
        {
            get => (Thickness)GetValue(ImageMarginProperty);
            set => SetValue(ImageMarginProperty, value);
        }

        /// <summary>
        /// Gets or sets whether this button is selected.
        /// </summary>
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// Gets or sets the corner radius for the main menu button.
        /// </summary>
        public CornerRadius BorderCornerRadius
        {
            get => (CornerRadius)GetValue(BorderCornerRadiusProperty);
            set => SetValue(BorderCornerRadiusProperty, value);
        }

        /// <summary>
        /// Gets or sets the text size for the main menu button.
        /// </summary>
        public double ButtonTextSize
        {
            get => (double)GetValue(ButtonTextSizeProperty);
            set => SetValue(ButtonTextSizeProperty, value);
        }

        /// <summary>
        /// Gets or sets the background for the main menu image.
        /// </summary>
        public Brush ButtonBackground
        {
            get => (Brush)GetValue(ButtonBackgroundProperty);
            set => SetValue(ButtonBackgroundProperty, value);
        }

        /// <summary>
        /// Gets or sets the text foreground for the main menu image.
        /// </summary>
        public Brush ButtonTextForeground
        {
            get => (Brush)GetValue(ButtonTextForegroundProperty);
            set => SetValue(ButtonTextForegroundProperty, value);
        }

        /// <summary>
        /// Gets or sets the main menu item enum which identifies the item to be matched with the page to use to selecte/desect based on.
        /// </summary>
        public MainMenuItem MenuItem
        {
            get => (MainMenuItem)GetValue(MenuItemProperty);
            set => SetValue(MenuItemProperty, value);
        }


        private void MenuButtonIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Get the menu button
            BaseDesertMenuButton menuButton = sender as BaseDesertMenuButton;
            if(menuButton != null)
            {
                // Set the menu button to look enabled if the enabled property is true,
                // otherwise diable it visually
                if(e.NewValue is bool)
                {
                    bool isEnabled = (bool)e.NewValue;
                    if(isEnabled == true)
                    {
                        menuButton.Opacity = 1;
                        menuButton.Cursor = Cursors.Hand;
                    }
                    else
                    {
                        menuButton.Opacity = 0.2;
                        menuButton.Cursor = Cursors.Arrow;
                    }
                }
            }
        }
    }
}
