/*
 * Code-behind for a main-menu entry that shows its selection with a stripe: selecting fills
 * selectionStripe with the primary brush, and deselecting makes it transparent. TextVisibility
 * lets a host hide the label.
 */
using System.Windows;
using System.Windows.Media;
using DrataRa.ViewModels;

namespace DrataRa.Views;

/// <summary>
/// Interaction logic for MainMenuButton.xaml
/// </summary>
public partial class MainMenuButton : BaseDesertMenuButton
{
    /// <summary>
    /// Static field initializers run before the static constructor body, so this copy exists when
    /// it is used as the overridden default. CloneCurrentValue gives a separate brush that holds
    /// the source's current values.
    /// </summary>
    static readonly Brush defaultTextForegroundBrush = ResourcesUtility.FifthSystemBrush.CloneCurrentValue();
    public static readonly DependencyProperty TextVisibilityProperty =
        DependencyProperty.Register("TextVisibility", typeof(Visibility), typeof(MainMenuButton), new PropertyMetadata(Visibility.Visible));


    static MainMenuButton()
    {
        IsSelectedProperty.OverrideMetadata(typeof(MainMenuButton), new PropertyMetadata(false, OnSelectedChange));
        ButtonTextForegroundProperty.OverrideMetadata(typeof(MainMenuButton), new PropertyMetadata(defaultTextForegroundBrush));
    }

    /// <summary>
    /// WPF calls this only on an actual change, so a button that is created unselected and never
    /// selected does not enter this method.
    /// </summary>
    static void OnSelectedChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        MainMenuButton button = d as MainMenuButton;
        if (button != null)
        {
            if (e.NewValue is bool isSelected)
            {
                if (isSelected)
                {
                    button.selectionStripe.Fill = ResourcesUtility.PrimaryBrush;
                }
                else
                {
                    button.selectionStripe.Fill = Brushes.Transparent;
                }
            }
        }
    }

    public Visibility TextVisibility
    {
        get { return (Visibility)GetValue(TextVisibilityProperty); }
        set { SetValue(TextVisibilityProperty, value); }
    }


    public MainMenuButton()
    {
        InitializeComponent();
    }
}
