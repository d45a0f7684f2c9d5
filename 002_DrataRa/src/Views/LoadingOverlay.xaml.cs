using System.Windows;
using System.Windows.Controls;
using DrataRa;

namespace DrataRa.Views
{
    public partial class LoadingOverlay : DesertUserControl
    {
        /// <summary>
        /// Get or set the corner radius of the rectangle that controls the loading screen opacity
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(LoadingOverlay));

        public LoadingOverlay()
        {
            InitializeComponent();

            IsVisibleChanged += LoadingOverlay_IsVisibleChanged;
        }

        private void LoadingOverlay_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                VisibleToOpaqueStoryboard.Begin((FrameworkElement)sender);
            }
        }

        /// <summary>
        /// Storyboard to fade into an opaque state
        /// </summary>
        private System.Windows.Media.Animation.Storyboard? VisibleToOpaqueStoryboard
        {
            get { return Resources["VisibleToOpaqueStoryboard"] as System.Windows.Media.Animation.Storyboard; }
        }
    }
}
