/*
 * A selector control whose text color follows its selection state and fades when disabled. The
 * static constructor overrides the inherited IsSelected metadata so that OnSelectionChanged swaps
 * SelectorTextForeground between SelectionBrush and SelectorDeselectedTextForeground. The
 * constructor hands the XAML-named border and text to the inherited ExternalBorder and Text
 * properties, which the enabled-state handler then uses.
 */
using System.Windows;
using System.Windows.Media;

namespace DrataRa.Views
{      
    public partial class DesertImagelessSelector : BaseDesertSelector
    {
        /// <summary>
        /// A copy of the primary brush's current value, used as the registered default, so
        /// instances that set no SelectorBorderBrush of their own share this one copy.
        /// </summary>
        private static readonly Brush defaultBorderBrush = ResourcesUtility.PrimaryBrush.CloneCurrentValue();

        public static readonly DependencyProperty SelectorBorderBrushProperty = DependencyProperty.Register(
            "SelectorBorderBrush", typeof(Brush), typeof(DesertImagelessSelector), new PropertyMetadata(defaultBorderBrush));

        static DesertImagelessSelector()
        {
            // The override applies only to this type and keeps the default false, so the callback
            // runs on real changes; for example, setting IsSelected to true gives the text the
            // SelectionBrush.
            IsSelectedProperty.OverrideMetadata(typeof(DesertImagelessSelector),
                new PropertyMetadata(false, OnSelectionChanged));
        }

        public DesertImagelessSelector ()
        {
            InitializeComponent();
            // These assignments must come after InitializeComponent, because the named elements
            // are null until the XAML is loaded.
            ExternalBorder = externalBorder;
            Text = text;

            // Enabled text is fully opaque and disabled text drops to 0.15; a non-bool new value
            // leaves the opacity as it is.
            IsEnabledChanged += (o, e) => 
            {
                if (e.NewValue is bool value)
                {
                    if (value)
                    {
                        Text.Opacity = 1;
                    }
                    else
                    {
                        Text.Opacity = 0.15;
                    }
                }
            };
        }
        
        public Brush SelectorBorderBrush
        {
            get => (Brush)GetValue(SelectorBorderBrushProperty);
            set => SetValue(SelectorBorderBrushProperty, value);
        }

        /// <summary>
        /// Calls for other object types, or with a non-bool value, do nothing.
        /// </summary>
        private static void OnSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DesertImagelessSelector instance)
            {
                if (e.NewValue is bool isChecked)
                {
                    if (isChecked)
                    {
                        instance.SelectorTextForeground = instance.SelectionBrush;
                    }
                    else
                    {
                        instance.SelectorTextForeground = instance.SelectorDeselectedTextForeground;
                    }
                }
            }
        }
    }
}
