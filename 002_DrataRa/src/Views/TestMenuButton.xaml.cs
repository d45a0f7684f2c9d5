/*
 * Menu button whose side stripe follows the inherited IsSelected state: true fills the stripe with
 * the primary brush, false makes it transparent. The static constructor registers the separator
 * flag and overrides IsSelected's metadata for this type so that every change runs
 * OnSelectedChange.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DrataRa.Views;

public partial class TestMenuButton : BaseDesertMenuButton
{

    public TestMenuButton() : base()
    {
        InitializeComponent();
    }

    static TestMenuButton()
    {
        // Defaults to true, so the separator shows unless a caller turns it off.
        IsVerticalSeparatorVisibleProperty = DependencyProperty.Register(nameof(IsVerticalSeparatorVisible),
                                                                                 typeof(bool),
                                                                                 typeof(TestMenuButton),
                                                                                 new PropertyMetadata(defaultValue: true));

        // The default is false and the callback fires only on changes, so a new button's stripe
        // keeps its markup fill until IsSelected first becomes true.
        IsSelectedProperty.OverrideMetadata(typeof(TestMenuButton),
                                            new PropertyMetadata(defaultValue: false, new PropertyChangedCallback(OnSelectedChange)));
    }

    public bool IsVerticalSeparatorVisible
    {
        get { return (bool)GetValue(IsVerticalSeparatorVisibleProperty); }
        set { SetValue(IsVerticalSeparatorVisibleProperty, value); }
    }

    private static void OnSelectedChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is TestMenuButton button)
        {
            if (e.NewValue is bool enabled)
            {
                if (enabled) button.selectionStripe.Fill = ResourcesUtility.PrimaryBrush;
                else button.selectionStripe.Fill = Brushes.Transparent;
            }
        }
    }

    public static readonly DependencyProperty IsVerticalSeparatorVisibleProperty;
}
