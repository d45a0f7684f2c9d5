// Values a progress bar template reads from its bar: titles above and below, their colours, the corner radii of the
// two halves and where the title text sits on the bar.
using System.Windows;
using System.Windows.Media;

namespace DrataRa.Controls.Internal;

/// <summary>
/// Default Middle, as registered on TextBarPositionProperty.
/// </summary>
public enum TextBarPosition
{
    Top,
    Middle,
    Bottom
}

/// <summary>
/// These attached properties only store values on any DependencyObject; no change callbacks, so
/// they affect nothing until a template binds to them. XAML finds each one through its static Get
/// and Set methods named after the property, so renaming either half breaks markup use.
/// </summary>
public static class MetaData
{
    /// <summary>
    /// Typed object, so a title can be a string or any other content; both titles default to null.
    /// </summary>
    public static readonly DependencyProperty TitleTopProperty = DependencyProperty.RegisterAttached("TitleTop", typeof(object), typeof(MetaData), new PropertyMetadata(null));
    public static readonly DependencyProperty TitleBottomProperty = DependencyProperty.RegisterAttached("TitleBottom", typeof(object), typeof(MetaData), new PropertyMetadata(null));
    /// <summary>
    /// Brushes.Black is a frozen shared brush, so one default instance can serve every element.
    /// </summary>
    public static readonly DependencyProperty TitleColorFirstProperty = DependencyProperty.RegisterAttached("TitleColorFirst", typeof(Brush), typeof(MetaData), new PropertyMetadata(Brushes.Black));
    public static readonly DependencyProperty TitleColorSecondProperty = DependencyProperty.RegisterAttached("TitleColorSecond", typeof(Brush), typeof(MetaData), new PropertyMetadata(Brushes.Black));
    /// <summary>
    /// The default CornerRadius is all zeros, i.e. square corners, for both halves.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusTopProperty = DependencyProperty.RegisterAttached("CornerRadiusTop", typeof(CornerRadius), typeof(MetaData), new PropertyMetadata(new CornerRadius()));
    public static readonly DependencyProperty CornerRadiusBotProperty = DependencyProperty.RegisterAttached("CornerRadiusBot", typeof(CornerRadius), typeof(MetaData), new PropertyMetadata(new CornerRadius()));
    public static readonly DependencyProperty TextBarPositionProperty = DependencyProperty.RegisterAttached("TextBarPosition", typeof(TextBarPosition), typeof(MetaData), new PropertyMetadata(TextBarPosition.Middle));

    public static object GetTitleTop(DependencyObject o) => o.GetValue(TitleTopProperty);
    public static void SetTitleTop(DependencyObject o, object v) => o.SetValue(TitleTopProperty, v);
    public static object GetTitleBottom(DependencyObject o) => o.GetValue(TitleBottomProperty);
    public static void SetTitleBottom(DependencyObject o, object v) => o.SetValue(TitleBottomProperty, v);
    /// <summary>
    /// The cast holds because the property is registered as Brush, so stored values are Brush or
    /// null.
    /// </summary>
    public static Brush GetTitleColorFirst(DependencyObject o) => (Brush)o.GetValue(TitleColorFirstProperty);
    public static void SetTitleColorFirst(DependencyObject o, Brush v) => o.SetValue(TitleColorFirstProperty, v);
    public static Brush GetTitleColorSecond(DependencyObject o) => (Brush)o.GetValue(TitleColorSecondProperty);
    public static void SetTitleColorSecond(DependencyObject o, Brush v) => o.SetValue(TitleColorSecondProperty, v);
    /// <summary>
    /// An unboxing cast: the property has a non-null CornerRadius default, so GetValue returns a
    /// CornerRadius here.
    /// </summary>
    public static CornerRadius GetCornerRadiusTop(DependencyObject o) => (CornerRadius)o.GetValue(CornerRadiusTopProperty);
    public static void SetCornerRadiusTop(DependencyObject o, CornerRadius v) => o.SetValue(CornerRadiusTopProperty, v);
    public static CornerRadius GetCornerRadiusBot(DependencyObject o) => (CornerRadius)o.GetValue(CornerRadiusBotProperty);
    public static void SetCornerRadiusBot(DependencyObject o, CornerRadius v) => o.SetValue(CornerRadiusBotProperty, v);
    public static TextBarPosition GetTextBarPosition(DependencyObject o) => (TextBarPosition)o.GetValue(TextBarPositionProperty);
    public static void SetTextBarPosition(DependencyObject o, TextBarPosition v) => o.SetValue(TextBarPositionProperty, v);
}
