/*
 * Close-cross control built on CommandUserControl that adds only a brush property for drawing the
 * cross.
 */
using System.Windows;
using System.Windows.Media;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for CloseX.xaml
    /// </summary>
    public partial class CloseX : CommandUserControl
    {
        public CloseX()
        {
            InitializeComponent();
        }

        public Brush ButtonBrush
        {
            get { return (Brush)GetValue(ButtonBrushProperty); }
            set { SetValue(ButtonBrushProperty, value); }
        }

        /// <summary>
        /// Black is used whenever no ButtonBrush is set.
        /// </summary>
        public static readonly DependencyProperty ButtonBrushProperty =
            DependencyProperty.Register("ButtonBrush", typeof(Brush), typeof(CloseX),
                new PropertyMetadata(Brushes.Black));
    }
}
