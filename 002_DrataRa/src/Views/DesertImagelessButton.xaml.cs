/*
 * Bordered text button without an image that raises OnPressEnter when Enter is pressed in its
 * text.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace DrataRa.Views;

public partial class DesertImagelessButton
{
    public DesertImagelessButton()
    {
        InitializeComponent();
        ExternalBorder = externalBorder;
        Text = text;
    }

    private void Text_OnKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            // Other keys are ignored, and nothing is raised when no handler is subscribed.
            OnPressEnter?.Invoke(
                this,
                new RoutedEventArgs());
        }
    }

    public event RoutedEventHandler OnPressEnter;
}
