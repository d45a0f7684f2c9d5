/*
 * Shows the session notes in a wrapping text box, which can be made read-only and can have its
 * label hidden. Notes are edited through a popup text editor shown in the centre of the window.
 * The edit button opens that editor with the box's current text and passes SaveNotes as its
 * callback. SaveNotes writes the saved text back to the box, raises a session-note-changed event
 * for the current session, and then raises a wait-for-save event. Focusing the box moves the
 * scroll position and the caret to the end of the text.
 */
using BradeRio;
using System.Windows;
using DrataRa.Models.EventArgs;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Enums;
using PopupType = DrataRa.Enums.PopupType;
using System.Windows.Controls;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for Notes.xaml
    /// </summary>
    public partial class Notes : DesertUserControl
    {
        #region Fields
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(Notes), new PropertyMetadata(false));
        public static readonly DependencyProperty IsLabelVisibleProperty = DependencyProperty.Register("IsLabelVisible", typeof(bool), typeof(Notes), new PropertyMetadata(true));

        /// <summary>
        /// The text box binds IsReadOnly and TextBoxMargin through its ancestor UserControl; the
        /// default margin leaves 4 units below the box.
        /// </summary>
        public static readonly DependencyProperty TextBoxMarginProperty = DependencyProperty.Register("TextBoxMargin", typeof(Thickness), typeof(Notes), new PropertyMetadata(new Thickness(0, 0, 0, 4)));
        #endregion // Fields

        #region Constructors
        public Notes()
        {
            InitializeComponent();
        }
        #endregion // Constructors

        #region Properties
        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public bool IsLabelVisible
        {
            get => (bool)GetValue(IsLabelVisibleProperty);
            set => SetValue(IsLabelVisibleProperty, value);
        }

        public Thickness TextBoxMargin
        {
            get => (Thickness)GetValue(TextBoxMarginProperty);
            set => SetValue(TextBoxMarginProperty, value);
        }
        #endregion // Propertys

        private bool isTextChanged = false;

        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            isTextChanged = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The editor gets a copy of the box's text, and SaveNotes is the only route by which
            // its result comes back to this control.
            PopupUtility.ShowNewPopup(new TextEditorUserControl(AppResources.Notes, textBox.Text, SaveNotes),
                    PopupType.CENTER_WINDOW);
        }

        private void SaveNotes(string textToSave)
        {
            // The box is updated first because the event arguments read their text back from it.
            textBox.Text = textToSave;

            // The session id is null when no session is selected, and the event is raised either
            // way.
            var notesArgs = new NotesChangedEventArgs(SelectedPatientUtility.CurrentSelectedSession?.Id,
                                        textBox.Text);
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SessionNoteChanged, notesArgs);
            // This event is raised after the note event and carries no payload.
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.WaitForSaveProcess, null);
        }

        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            textBox.ScrollToEnd();
            // Placing the caret at Text.Length lets typing append to the notes; for the text "abc"
            // the caret lands at index 3.
            textBox.CaretIndex = textBox.Text.Length;
        }
    }
}
