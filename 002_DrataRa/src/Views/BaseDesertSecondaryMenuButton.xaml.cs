using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace DrataRa.Views
{
    /// <summary>
    /// Base class for secondary menu buttons in dratara application.
    /// </summary>
    public class BaseDesertSecondaryMenuButton : CommandUserControl
    {
        // Default background and foreground brushes for the secondary menu button
        private static readonly Brush defaultBackgroundBrush = Brushes.White;
        protected static readonly Brush defaultTextForegroundBrush = ResourcesUtility.FifthSystemBrush;

        // Default brushes for mouse enter and mouse leave
        public Brush defaultBackgroundMouseOverBrush = ResourcesUtility.PrimaryBrush;
        public Brush defaultForegroundMouseOverBrush = Brushes.White;

        // Dependency properties

        /// <summary>
        /// Dependency property for the secondary menu button's text.
        /// </summary>
        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register(nameof(ButtonText), typeof(string), typeof(BaseDesertSecondaryMenuButton), new PropertyMetadata(""));

        /// <summary>
        /// Dependency property to determine if the secondary button can be clicked.
        /// </summary>
        public static readonly DependencyProperty IsButtonEnabledProperty =
            DependencyProperty.Register(nameof(IsButtonEnabled), typeof(bool), typeof(BaseDesertSecondaryMenuButton), new PropertyMetadata(true));

        /// <summary>
        /// Dependency property for tracking whether this button is selected.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(BaseDesertSecondaryMenuButton));

        /// <summary>
        /// Dependency property for the secondary menu button's border corner radius.
        /// </summary>
        public static readonly DependencyProperty BorderCornerRadiusProperty =
            DependencyProperty.Register(nameof(BorderCornerRadius), typeof(CornerRadius), typeof(BaseDesertSecondaryMenuButton), new PropertyMetadata(new CornerRadius(4)));

        /// <summary>
        /// Dependency property for the secondary menu button's text size.
        /// </summary>
        public static readonly DependencyProperty ButtonTextSizeProperty =
            DependencyProperty.Register(nameof(ButtonTextSize), typeof(double), typeof(BaseDesertSecondaryMenuButton), new PropertyMetadata(14d));

        /// <summary>
        /// Dependency property for the secondary menu button's background.
        /// </summary>
        public static readonly DependencyProperty ButtonBackgroundProperty =
            DependencyProperty.Register(nameof(ButtonBackground), typeof(Brush), typeof(BaseDesertSecondaryMenuButton), new PropertyMetadata(defaultBackgroundBrush));

        /// <summary>
        /// Dependency property for the secondary menu button's background with no mouseover effect.
        /// </summary>
        public static readonly DependencyProperty defaultBackgroundNoMouseOverBrushProperty =
            DependencyProperty.Register(nameof(defaultBackgroundNoMouseOverBrush), typeof(Brush), typeof(BaseDesertSecondaryMenuButton), new PropertyMetadata(defaultBackgroundBrush, OnDefaultBackgroundNoMouseOverBrushChanged));

        private static void OnDefaultBackgroundNoMouseOverBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BaseDesertSecondaryMenuButton)d).ButtonBackground = (Brush)e.NewValue;
        }

        // Dependency property for the secondary menu button's text foreground.
        public static readonly DependencyProperty ButtonTextForegroundProperty =
            DependencyProperty.Register(nameof(ButtonTextForeground), typeof(Brush), typeof(BaseDesertSecondaryMenuButton), new PropertyMetadata(defaultTextForegroundBrush));

        // Dependency property for the main border thickness
        public static readonly DependencyProperty ButtonBorderThicknessProperty =
            DependencyProperty.Register(nameof(ButtonBorderThickness), typeof(Thickness), typeof(BaseDesertSecondaryMenuButton), new PropertyMetadata(new Thickness(0d, 0d, 0d, 1d)));


        public BaseDesertSecondaryMenuButton() : base()
        {
            MouseEnter += (a, b) =>
            {
                if(!IsSelected)
                {
                    ButtonBackground = defaultBackgroundMouseOverBrush;
                    ButtonTextForeground = defaultForegroundMouseOverBrush;
                }
            };

            MouseLeave += (a, b) =>
            {
                if(!IsSelected)
                {
                    ButtonBackground = defaultBackgroundNoMouseOverBrush;
                    ButtonTextForeground = defaultTextForegroundBrush;
                }
            };
        }

        protected override void OnLeftClick(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if(IsButtonEnabled)
            {
                base.OnLeftClick(sender, mouseButtonEventArgs);
            }
        }

        /// <summary>
        /// Gets or sets the text displayed for the secondary menu button.
        /// </summary>
        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        /// <summary>
        /// Gets or sets the bool to determine if this secondary button is enabled and can be clicked.
        /// </summary>
        public bool IsButtonEnabled
        {
            get => (bool)GetValue(IsButtonEnabledProperty);
            set => SetValue(IsButtonEnabledProperty, value);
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
        /// Gets or sets the corner radius for the secondary menu button.
        /// </summary>
        public CornerRadius BorderCornerRadius
        {
            get => (CornerRadius)GetValue(BorderCornerRadiusProperty);
            set => SetValue(BorderCornerRadiusProperty, value);
        }

        /// <summary>
        /// Gets or sets the text size for the secondary menu button.
        /// </summary>
        public double ButtonTextSize
        {
            get => (double)GetValue(ButtonTextSizeProperty);
            set => SetValue(ButtonTextSizeProperty, value);
        }

        /// <summary>
        /// Gets or sets the background for the secondary menu button.
        /// </summary>
        public Brush ButtonBackground
        {
            get => (Brush)GetValue(ButtonBackgroundProperty);
            set => SetValue(ButtonBackgroundProperty, value);
        }

        /// <summary>
        /// Gets or sets the background with no mouseover effect for the secondary menu button.
        /// </summary>
        public Brush defaultBackgroundNoMouseOverBrush
        {
            get => (Brush)GetValue(defaultBackgroundNoMouseOverBrushProperty);
            set
            {
                ButtonBackground = value;
                SetValue(defaultBackgroundNoMouseOverBrushProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the text foreground for the secondary menu button.
        /// </summary>
        public Brush ButtonTextForeground
        {
            get => (Brush)GetValue(ButtonTextForegroundProperty);
            set => SetValue(ButtonTextForegroundProperty, value);
        }

        /// <summary>
        /// Gets or sets the Button Border Thickness
        /// </summary>
        public Thickness ButtonBorderThickness
        {
            get => (Thickness)GetValue(ButtonBorderThicknessProperty);
            set => SetValue(ButtonBorderThicknessProperty, value);
        }
    }
}
