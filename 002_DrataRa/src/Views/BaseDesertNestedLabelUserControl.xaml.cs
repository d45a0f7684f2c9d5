using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DrataRa.Views
{
    /// <summary>
    /// Base class for nested label user controls in dratara application.
    /// </summary>
    public class BaseDesertNestedLabelUserControl : DesertUserControl
    {
        // Specific text for the main area
        public static readonly DependencyProperty MainTextProperty =
            DependencyProperty.Register(nameof(MainText), typeof(string), typeof(BaseDesertNestedLabelUserControl), new PropertyMetadata("Main Text"));

        // Label text
        public static readonly DependencyProperty LabelTextProperty =
            DependencyProperty.Register(nameof(LabelText), typeof(string), typeof(BaseDesertNestedLabelUserControl), new PropertyMetadata("OO"));

        // Background brush for the control
        public static readonly DependencyProperty BackgroundBrushProperty =
            DependencyProperty.Register("MainBackground", typeof(Brush), typeof(BaseDesertNestedLabelUserControl), new PropertyMetadata(Brushes.Gray));

        // Background brush for the label area
        public static readonly DependencyProperty LabelBackgroundProperty =
            DependencyProperty.Register(nameof(LabelBackground), typeof(Brush), typeof(BaseDesertNestedLabelUserControl), new PropertyMetadata(Brushes.Gray));

        // Background opacity for the control
        public static readonly DependencyProperty BackgroundOpacityProperty =
            DependencyProperty.Register(nameof(BackgroundOpacity), typeof(float), typeof(BaseDesertNestedLabelUserControl), new PropertyMetadata(0.10f));

        // Text color for the text area
        public static readonly DependencyProperty TextForegroundProperty =
            DependencyProperty.Register(nameof(TextForeground), typeof(Brush), typeof(BaseDesertNestedLabelUserControl), new PropertyMetadata(Brushes.Black));

        // Text color for the label area
        public static readonly DependencyProperty LabelForegroundProperty =
            DependencyProperty.Register(nameof(LabelForeground), typeof(Brush), typeof(BaseDesertNestedLabelUserControl), new PropertyMetadata(Brushes.Black));

        // Label width
        public static readonly DependencyProperty LabelWidthProperty =
            DependencyProperty.Register(nameof(LabelWidth), typeof(double), typeof(BaseDesertNestedLabelUserControl), new PropertyMetadata(30d));

        // Label height
        public static readonly DependencyProperty LabelHeightProperty =
            DependencyProperty.Register(nameof(LabelHeight), typeof(double), typeof(BaseDesertNestedLabelUserControl), new PropertyMetadata(30d));

        // Horizontal alignment of the label
        public static readonly DependencyProperty LabelHorizontalAlignmentProperty =
            DependencyProperty.Register(nameof(LabelHorizontalAlignment), typeof(HorizontalAlignment), typeof(BaseDesertNestedLabelUserControl), new PropertyMetadata(HorizontalAlignment.Left));

        // Vertical alignment of the label
        public static readonly DependencyProperty LabelVerticalAlignmentProperty =
            DependencyProperty.Register(nameof(LabelVerticalAlignment), typeof(VerticalAlignment), typeof(BaseDesertNestedLabelUserControl), new PropertyMetadata(VerticalAlignment.Center));

        // Horizontal alignment of the main text
        public static readonly DependencyProperty TextHorizontalAlignmentProperty =
            DependencyProperty.Register(nameof(TextHorizontalAlignment), typeof(HorizontalAlignment), typeof(BaseDesertNestedLabelUserControl), new PropertyMetadata(HorizontalAlignment.Right));

        // Vertical alignment of the main text
        public static readonly DependencyProperty TextVerticalAlignmentProperty =
            DependencyProperty.Register(nameof(TextVerticalAlignment), typeof(VerticalAlignment), typeof(BaseDesertNestedLabelUserControl), new PropertyMetadata(VerticalAlignment.Center));

        // Specific text for the main area
        public string MainText
        {
            get => (string)GetValue(MainTextProperty);
            set => SetValue(MainTextProperty, value);
        }

        // Label text
        public string LabelText
        {
            get => (string)GetValue(LabelTextProperty);
            set => SetValue(LabelTextProperty, value);
        }

        // Background color for the control
        public Brush MainBackground
        {
            get => (Brush)GetValue(BackgroundBrushProperty);
            set => SetValue(BackgroundBrushProperty, value);
        }

        // Background color for the label area
        public Brush LabelBackground
        {
            get => (Brush)GetValue(LabelBackgroundProperty);
            set => SetValue(LabelBackgroundProperty, value);
        }

        // Background opacity color for the control
        public float BackgroundOpacity
        {
            get => (float)GetValue(BackgroundOpacityProperty);
            set => SetValue(BackgroundOpacityProperty, value);
        }

        // Text color for the text area
        public Brush TextForeground
        {
            get => (Brush)GetValue(TextForegroundProperty);
            set => SetValue(TextForegroundProperty, value);
        }

        // Text color for the label area
        public Brush LabelForeground
        {
            get => (Brush)GetValue(LabelForegroundProperty);
            set => SetValue(LabelForegroundProperty, value);
        }

        // Label width
        public double LabelWidth
        {
            get => (double)GetValue(LabelWidthProperty);
            set => SetValue(LabelWidthProperty, value);
        }

        // Label height
        public double LabelHeight
        {
            get => (double)GetValue(LabelHeightProperty);
            set => SetValue(LabelHeightProperty, value);
        }

        // Label horizontal alignment
        public HorizontalAlignment LabelHorizontalAlignment
        {
            get => (HorizontalAlignment)GetValue(LabelHorizontalAlignmentProperty);
            set => SetValue(LabelHorizontalAlignmentProperty, value);
        }

        // Label vertical alignment
        public VerticalAlignment LabelVerticalAlignment
        {
            get => (VerticalAlignment)GetValue(LabelVerticalAlignmentProperty);
            set => SetValue(LabelVerticalAlignmentProperty, value);
        }

        // Text horizontal alignment
        public HorizontalAlignment TextHorizontalAlignment
        {
            get => (HorizontalAlignment)GetValue(TextHorizontalAlignmentProperty);
            set => SetValue(TextHorizontalAlignmentProperty, value);
        }

        // Text vertical alignment
        public VerticalAlignment TextVerticalAlignment
        {
            get => (VerticalAlignment)GetValue(TextVerticalAlignmentProperty);
            set => SetValue(TextVerticalAlignmentProperty, value);
        }

        // Constructor
        public BaseDesertNestedLabelUserControl() : base()
        {
        }
    }
}
