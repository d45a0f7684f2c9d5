using System;
using System.Windows;
using System.Windows.Controls;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for SliderGraph.xaml
    /// </summary>
    public partial class SliderGraph : DesertUserControl
    {
        public SliderGraph()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty PreProperty = DependencyProperty.Register(nameof(Pre), typeof(double?), typeof(DesertUserControl), new PropertyMetadata(Update));
        public static readonly DependencyProperty PostProperty = DependencyProperty.Register(nameof(Post), typeof(double?), typeof(DesertUserControl), new PropertyMetadata(Update));

        public double? Pre
        {
            get => (double?)GetValue(PreProperty);
            set => SetValue(PreProperty, value);
        }

        public double? Post
        {
            get => (double?)GetValue(PostProperty);
            set => SetValue(PostProperty, value);
        }

        private static void Update(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as SliderGraph;
            ctrl?.Load();
        }

        public void Load()
        {
            imgPre.ToolTip = Pre.HasValue ? Pre.Value.ToString() : string.Empty;
            imgPre.Margin = Pre.HasValue ? new Thickness(46 * GetThicknessWidth(Pre.Value),0,0,0) : new Thickness(0,0,0,0);
            imgPre.Visibility = Pre.HasValue ? Visibility.Visible : Visibility.Hidden;
            txtPre.Margin = imgPre.Margin.Left < 350 ? new Thickness(imgPre.Margin.Left + 7, 0, 0, 0) : new Thickness(imgPre.Margin.Left - 16, 0, 0, 0);
            txtPre.Visibility = Pre.HasValue ? Visibility.Visible : Visibility.Hidden;

            imgPost.ToolTip = Post.HasValue ? Post.Value.ToString() : string.Empty;
            imgPost.Margin = Post.HasValue ? new Thickness(46 * GetThicknessWidth(Post.Value), 0, 0, 0) : new Thickness(0,0, 0,0);
            imgPost.Visibility = Post.HasValue ? Visibility.Visible : Visibility.Hidden;
            txtPost.Margin = imgPost.Margin.Left < 350 ? new Thickness(imgPost.Margin.Left + 7, 0, 0, 0) : new Thickness(imgPost.Margin.Left - 23, 0, 0, 0);
            txtPost.Visibility = Post.HasValue ? Visibility.Visible : Visibility.Hidden;
            UpdateLayout();
        }

        private double GetThicknessWidth(double value)
        {
            double margin;
            var roundValue = Math.Round(value, MidpointRounding.ToNegativeInfinity);
            if (roundValue >= -5 && roundValue <= 2)
                margin = value + 5;
            else
                margin = value < 0 ? 0 : 8;

            return margin;
        }
    }
}
