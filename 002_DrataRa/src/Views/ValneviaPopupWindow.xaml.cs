/*
 * Shows a popup message with optional button labels. Its height is fitted to the wrapped text, and
 * a click on a button sets DialogResult to true or false and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using DrataRa.ViewModels;

namespace DrataRa.Views;

public partial class ValneviaPopupWindow : Window
{
    private const int HeightAdjustmentEveryCycle = 5;

    public ValneviaPopupWindow(string text, string leftButtonText = null, string rightButtonText = null)
    {
        InitializeComponent();
        base.DataContext = new ValneviaPopupWindowViewModel(text, leftButtonText, rightButtonText);
        base.Loaded += OnLoaded;
        // Owning the window by the main window keeps the popup above it.
        base.Owner = Application.Current.MainWindow;
        base.Closed += delegate
        {
            // Clearing the DataContext on close drops the bindings to the view model.
            base.DataContext = null;
        };
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // LineCount is -1 when layout information is not yet available, so one line is assumed.
        int lineCount = ((PopupText.LineCount == -1) ? 1 : PopupText.LineCount);
        double lineHeight = PopupText.FontSize * PopupText.FontFamily.LineSpacing;
        double height = Math.Round(lineCount * lineHeight) + 120.0;
        // Heights are rounded up to a multiple of 5. Example: 2 lines of 16.8 give 33.6, rounded
        // to 34; adding 120 gives 154, which becomes 155.
        if (height % HeightAdjustmentEveryCycle > 0.0)
        {
            height = ((int)height / HeightAdjustmentEveryCycle + 1) * HeightAdjustmentEveryCycle;
        }
        base.Height = height;
    }

    private void UIElement_OnMouseDownOk(object sender, MouseButtonEventArgs e)
    {
        base.DialogResult = true;
        Close();
    }

    private void UIElement_OnMouseDownCancel(object sender, MouseButtonEventArgs e)
    {
        base.DialogResult = false;
        Close();
    }
}
