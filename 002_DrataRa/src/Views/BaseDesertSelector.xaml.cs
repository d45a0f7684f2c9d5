using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DrataRa.Views
{
    /// <summary>
    /// Base class for a selector user control in dratara application.
    /// </summary>
    public class BaseDesertSelector : CommandUserControl
    {
        // Default text, background and selection brushes for the selector
        protected static readonly Brush defaultTextForegroundBrush = ResourcesUtility.SecondSystemBrush.CloneCurrentValue();
        protected static readonly Brush defaultBackgroundBrush = ResourcesUtility.WhiteBrush.CloneCurrentValue();
        private static readonly Brush defaultSelectionBrush = ResourcesUtility.MainBrush.CloneCurrentValue();

        // Visual Controls
        public Border ExternalBorder { get; protected set; }
        public TextBlock Text { get; protected set; }

        // Dependency properties

        /// <summary>
        /// Dependency property for tracking whether this selector is selected.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(BaseDesertSelector), new PropertyMetadata(false));

        /// <summary>
        /// Dependency property for the selector's selected text color.
        /// </summary>
        public static readonly DependencyProperty SelectionBrushProperty =
            DependencyProperty.Register(nameof(SelectionBrush), typeof(Brush), typeof(BaseDesertSelector), new PropertyMetadata(defaultSelectionBrush));

        /// <summary>
        /// Dependency property for the selector's deselected text color.
        /// </summary>
        public static readonly DependencyProperty DeSelectionBrushProperty =
            DependencyProperty.Register(nameof(DeSelectionBrush), typeof(Brush), typeof(BaseDesertSelector), new PropertyMetadata(defaultTextForegroundBrush));

        /// <summary>
        /// Dependency property for the selector's border corner radius.
        /// </summary>
        public static readonly DependencyProperty SelectorBorderCornerRadiusProperty =
            DependencyProperty.Register(nameof(SelectorBorderCornerRadius), typeof(CornerRadius), typeof(BaseDesertSelector), new PropertyMetadata(new CornerRadius(11)));

        /// <summary>
        /// Dependency property for the selector's border background.
        /// </summary>
        public static readonly DependencyProperty SelectorBorderBackgroundProperty =
            DependencyProperty.Register(nameof(SelectorBorderBackground), typeof(Brush), typeof(BaseDesertSelector), new PropertyMetadata(defaultBackgroundBrush));

        /// <summary>
        /// Dependency property for the selector's border thickness.
        /// </summary>
        public static readonly DependencyProperty SelectorBorderThicknessProperty =
            DependencyProperty.Register(nameof(SelectorBorderThickness), typeof(Thickness), typeof(BaseDesertSelector), new PropertyMetadata(new Thickness(1)));

        /// <summary>
        /// Dependency property for the selector's text.
        /// </summary>
        public static readonly DependencyProperty SelectorTextProperty =
            DependencyProperty.Register(nameof(SelectorText), typeof(string), typeof(BaseDesertSelector), new PropertyMetadata(""));

        /// <summary>
        /// Dependency property for the selector's text size.
        /// </summary>
        public static readonly DependencyProperty SelectorTextSizeProperty =
            DependencyProperty.Register(nameof(SelectorTextSize), typeof(double), typeof(BaseDesertSelector), new PropertyMetadata(14d));

        /// <summary>
        /// Dependency property for the selector's text foreground.
        /// </summary>
        public static readonly DependencyProperty SelectorTextForegroundProperty =
            DependencyProperty.Register(nameof(SelectorTextForeground), typeof(Brush), typeof(BaseDesertSelector), new PropertyMetadata(defaultTextForegroundBrush));

        /// <summary>
        /// Dependency property for the selector's deselected text foreground.
        /// </summary>
        public static readonly DependencyProperty SelectorDeselectedTextForegroundProperty =
            DependencyProperty.Register(nameof(SelectorDeselectedTextForeground), typeof(Brush), typeof(BaseDesertSelector), new PropertyMetadata(defaultTextForegroundBrush));

        public BaseDesertSelector() : base()
        {
            // MouseEnter and MouseLeave events to set highlight text
            MouseEnter += (a, b) =>
            {
                SelectorTextForeground = SelectionBrush;
            };

            MouseLeave += (a, b) =>
            {
                if(!IsSelected)
                {
                    SelectorTextForeground = SelectorDeselectedTextForeground;
                }
            };

            Cursor = Cursors.Hand;

        }


        /// <summary>
        /// Gets or sets whether this selector is selected.
        /// </summary>
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// Gets or sets the selected text color for the selector.
        /// </summary>
        public Brush SelectionBrush
        {
            get => (Brush)GetValue(SelectionBrushProperty);
            set => SetValue(SelectionBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets the deselected text color for the selector.
        /// </summary>
        public Brush DeSelectionBrush
        {
            get => (Brush)GetValue(DeSelectionBrushProperty);
            set => SetValue(DeSelectionBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets the border corner radius for the selector.
        /// </summary>
        public CornerRadius SelectorBorderCornerRadius
        {
            get => (CornerRadius)GetValue(SelectorBorderCornerRadiusProperty);
            set => SetValue(SelectorBorderCornerRadiusProperty, value);
        }

        /// <summary>
        /// Gets or sets the border background for the selector.
        /// </summary>
        public Brush SelectorBorderBackground
        {
            get => (Brush)GetValue(SelectorBorderBackgroundProperty);
            set => SetValue(SelectorBorderBackgroundProperty, value);
        }

        /// <summary>
        /// Gets or sets the border thickness for the selector.
        /// </summary>
        public Thickness SelectorBorderThickness
        {
            get => (Thickness)GetValue(SelectorBorderThicknessProperty);
            set => SetValue(SelectorBorderThicknessProperty, value);
        }

        /// <summary>
        /// Gets or sets the text displayed for the selector.
        /// </summary>
        public string SelectorText
        {
            get => (string)GetValue(SelectorTextProperty);
            set => SetValue(SelectorTextProperty, value);
        }

        /// <summary>
        /// Gets or sets the text size for the selector.
        /// </summary>
        public double SelectorTextSize
        {
            get => (double)GetValue(SelectorTextSizeProperty);
            set => SetValue(SelectorTextSizeProperty, value);
        }

        /// <summary>
        /// Gets or sets the text foreground for the selector.
        /// </summary>
        public Brush SelectorTextForeground
        {
            get => (Brush)GetValue(SelectorTextForegroundProperty);
            set => SetValue(SelectorTextForegroundProperty, value);
        }

        /// <summary>
        /// Gets or sets the deselected text foreground for the selector.
        /// </summary>
        public Brush SelectorDeselectedTextForeground
        {
            get => (Brush)GetValue(SelectorDeselectedTextForegroundProperty);
            set => SetValue(SelectorDeselectedTextForegroundProperty, value);
        }
    }
}
