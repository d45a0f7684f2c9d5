// A bordered text field with a placeholder shown while it is empty; MainText is its text, bound two-way by default.
using System.Windows;

namespace DrataRa.Views;

public partial class BorderedPlaceHolderUserControl : DesertUserControl
{
    /// <summary>
    /// Because of BindsTwoWayByDefault, a XAML binding without an explicit Mode writes the typed
    /// text back to its source. The default is an empty string rather than null.
    /// </summary>
    public static readonly DependencyProperty MainTextProperty = DependencyProperty.Register(
        nameof(MainText), typeof(string), typeof(BorderedPlaceHolderUserControl),
        new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    /// <summary>
    /// This property has no two-way option, so a binding stays one-way unless told otherwise.
    /// </summary>
    public static readonly DependencyProperty PlaceholderTextProperty = DependencyProperty.Register(
        nameof(PlaceholderText), typeof(string), typeof(BorderedPlaceHolderUserControl), new PropertyMetadata(""));

    public BorderedPlaceHolderUserControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// WPF bindings set the dependency property directly and bypass this wrapper, so logic added to
    /// the setter would not run for bound values.
    /// </summary>
    public string MainText
    {
        get => (string)GetValue(MainTextProperty);
        set => SetValue(MainTextProperty, value);
    }

    public string PlaceholderText
    {
        get => (string)GetValue(PlaceholderTextProperty);
        set => SetValue(PlaceholderTextProperty, value);
    }
}
