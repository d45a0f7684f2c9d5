/*
 * Shows the test-condition text in a text box and edits it through a popup editor centered in the
 * window. The edit button opens the editor with the current text and passes SaveConditions as its
 * callback. That callback writes the result back into the box and then raises a condition-change
 * event carrying the selected session's id and the text. A separate visual-change event with no
 * payload follows.
 */
using System.Windows;
using System.Windows.Controls;
using DrataRa.Enums;
using DrataRa.Models.EventArgs;
using DrataRa.Services;

namespace DrataRa.Views;

public partial class Conditions : DesertUserControl
{
    private bool isTextChanged = false;

    public static readonly DependencyProperty IsReadOnlyProperty =
        DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(Conditions),
            new PropertyMetadata(false));

    public static readonly DependencyProperty IsLabelVisibleProperty =
        DependencyProperty.Register(nameof(IsLabelVisible), typeof(bool), typeof(Conditions),
            new PropertyMetadata(true));

    public static readonly DependencyProperty TextBoxMarginProperty =
        DependencyProperty.Register(nameof(TextBoxMargin), typeof(Thickness), typeof(Conditions),
            new PropertyMetadata(new Thickness(0, 0, 0, 4)));

    public bool IsReadOnly
    {
        get { return (bool)GetValue(IsReadOnlyProperty); }
        set { SetValue(IsReadOnlyProperty, value); }
    }

    public bool IsLabelVisible
    {
        get { return (bool)GetValue(IsLabelVisibleProperty); }
        set { SetValue(IsLabelVisibleProperty, value); }
    }

    public Thickness TextBoxMargin
    {
        get { return (Thickness)GetValue(TextBoxMarginProperty); }
        set { SetValue(TextBoxMarginProperty, value); }
    }

    public Conditions()
    {
        InitializeComponent();
    }

    private void TextChanged(object sender, TextChangedEventArgs e)
    {
        isTextChanged = true;
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        PopupUtility.ShowNewPopup(new TextEditorUserControl("Test conditions", textBox.Text, SaveConditions), PopupType.CENTER_WINDOW);
    }

    private void SaveConditions(string textToSave)
    {
        textBox.Text = textToSave;
        // The id is null when no session is selected, so listeners must accept a missing session
        // id.
        ConditionsChangedEventArgs eventArgs = new ConditionsChangedEventArgs(SelectedPatientUtility.CurrentSelectedSession?.Id, textBox.Text);

        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.TEST_CONDITION_CHANGED, eventArgs);
        // This event comes second and carries no arguments; it only signals that the shown
        // conditions changed.
        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.VISUAL_TEST_CONDITION_CHANGED);
    }

    private void textBox_GotFocus(object sender, RoutedEventArgs e)
    {
        textBox.ScrollToEnd();
        // Puts the caret after the last character, for example index 3 for "abc", so typing
        // appends to the text.
        textBox.CaretIndex = textBox.Text.Length;
    }
}
