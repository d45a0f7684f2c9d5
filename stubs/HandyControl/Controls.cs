// Stand-in for HandyControl (not served here): Poptip shows its Content as the tooltip of what it wraps; InfoElement and
// BorderElement only hold the attached values the views set (placeholder, clear button, corner radius).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Controls
{
    public class Poptip : Border
    {
        /// <summary>
        /// Content only becomes the Poptip's plain WPF tooltip here; HandyControl's Poptip shows
        /// its own styled pop-up.
        /// </summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            nameof(Content), typeof(object), typeof(Poptip), new PropertyMetadata(null, (d, e) => ((Poptip)d).ToolTip = e.NewValue));

        public static readonly DependencyProperty PlacementProperty = DependencyProperty.Register(
            nameof(Placement), typeof(PlacementMode), typeof(Poptip), new PropertyMetadata(PlacementMode.Top, (d, e) => ToolTipService.SetPlacement(d, (PlacementMode)e.NewValue)));

        public static readonly DependencyProperty ForegroundProperty = TextElement.ForegroundProperty.AddOwner(typeof(Poptip));

        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public PlacementMode Placement { get => (PlacementMode)GetValue(PlacementProperty); set => SetValue(PlacementProperty, value); }
        public Brush Foreground { get => (Brush)GetValue(ForegroundProperty); set => SetValue(ForegroundProperty, value); }
    }

    public static class InfoElement
    {
        /// <summary>
        /// No style here reads these values or BorderElement's corner radius, so they change
        /// nothing on screen; HandyControl's styles draw the placeholder, clear button and rounded
        /// corners.
        /// </summary>
        public static readonly DependencyProperty PlaceholderProperty = DependencyProperty.RegisterAttached(
            "Placeholder", typeof(string), typeof(InfoElement), new PropertyMetadata(null));

        public static readonly DependencyProperty ShowClearButtonProperty = DependencyProperty.RegisterAttached(
            "ShowClearButton", typeof(bool), typeof(InfoElement), new PropertyMetadata(false));

        public static void SetPlaceholder(DependencyObject element, string value) => element.SetValue(PlaceholderProperty, value);
        public static string GetPlaceholder(DependencyObject element) => (string)element.GetValue(PlaceholderProperty);
        public static void SetShowClearButton(DependencyObject element, bool value) => element.SetValue(ShowClearButtonProperty, value);
        public static bool GetShowClearButton(DependencyObject element) => (bool)element.GetValue(ShowClearButtonProperty);
    }

    public static class BorderElement
    {
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.RegisterAttached(
            "CornerRadius", typeof(CornerRadius), typeof(BorderElement), new PropertyMetadata(new CornerRadius()));

        public static void SetCornerRadius(DependencyObject element, CornerRadius value) => element.SetValue(CornerRadiusProperty, value);
        public static CornerRadius GetCornerRadius(DependencyObject element) => (CornerRadius)element.GetValue(CornerRadiusProperty);
    }
}
