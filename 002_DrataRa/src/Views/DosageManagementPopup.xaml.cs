/*
 * Popup for editing a dosage in a given step. Its view model gets the agent, the step number and
 * the default measure units. The handlers keep the numeric text boxes to digits, the minus sign
 * and the current culture's decimal separator, whether the text is typed or pasted.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using BradeRio;
using DrataRa.ViewModels;
using Clipboard = System.Windows.Clipboard;

namespace DrataRa.Views;

public partial class DosageManagementPopup : DesertUserControl
{
    private readonly Regex _regexForNum;

    public DosageManagementPopup(
        BcAgent? bcAgent,
        int stepNumber,
        int? defaultDosageMeasureUnitId = null,
        int? defaultConcentrationMeasureUnitId = null)
    {
        InitializeComponent();

        DataContext = new DosageManagementPopupViewModel(
            bcAgent,
            stepNumber,
            defaultDosageMeasureUnitId,
            defaultConcentrationMeasureUnitId);

        // Matches any run of characters that are not a digit, the first character of the culture's
        // decimal separator, or '-'. With a "," separator, "1,5" has no match and is allowed,
        // while "1.5" matches on "." and is rejected.
        _regexForNum = new Regex(
            @"[^0-9" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0] + @"-]+");
    }

    private void General_GotFocus(object sender, RoutedEventArgs e)
    {
        if (sender is System.Windows.Controls.TextBox tb)
        {
            tb.SelectAll();
        }
    }

    private void Allowed_Decimals_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // Marking the event handled stops the typed characters from reaching the text box.
        e.Handled = !IsTextAllowed(e.Text);
    }

    private bool IsTextAllowed(string text)
    {
        return !_regexForNum.IsMatch(text);
    }

    private void textBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        if (e.Command == ApplicationCommands.Paste && Clipboard.ContainsText())
        {
            var clipboardText = Clipboard.GetText();
            // Only the paste command is checked; handling it cancels the whole paste if any
            // character in the clipboard text is rejected.
            e.Handled = !IsTextAllowed(clipboardText);
        }
    }
}
