// A turning ring of dots shown while the program is busy; FillColor paints the dots.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace ValneviaUtilities.Views;

public class LoadingSpinner : UserControl
{
    private const int DotCount = 8;
    private const double Size = 60, DotSize = 10;

    public static readonly DependencyProperty FillColorProperty =
        DependencyProperty.Register(nameof(FillColor), typeof(Brush), typeof(LoadingSpinner), new PropertyMetadata(Brushes.Gray));

    public Brush FillColor
    {
        get => (Brush)GetValue(FillColorProperty);
        set => SetValue(FillColorProperty, value);
    }

    public LoadingSpinner()
    {
        var canvas = new Canvas { Width = Size, Height = Size };
        double radius = (Size - DotSize) / 2;
        for (int i = 0; i < DotCount; i++)
        {
            double angle = -2 * Math.PI * i / DotCount;
            var dot = new Ellipse { Width = DotSize, Height = DotSize, Opacity = 1.0 - (double)i / DotCount };
            dot.SetBinding(Shape.FillProperty, new Binding(nameof(FillColor)) { Source = this });
            Canvas.SetLeft(dot, radius + radius * Math.Cos(angle));
            Canvas.SetTop(dot, radius + radius * Math.Sin(angle));
            canvas.Children.Add(dot);
        }

        var rotation = new RotateTransform(0, Size / 2, Size / 2);
        canvas.RenderTransform = rotation;
        Content = canvas;

        var turn = new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1.2)) { RepeatBehavior = RepeatBehavior.Forever };
        Loaded += (_, _) => rotation.BeginAnimation(RotateTransform.AngleProperty, turn);
        Unloaded += (_, _) => rotation.BeginAnimation(RotateTransform.AngleProperty, null);
    }
}
