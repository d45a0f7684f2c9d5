/*
 * Base for dropdowns that list patient-name suggestions under the search box of an enclosing
 * PatientListManagerUserControl. Subclasses must set _control and _list after InitializeComponent,
 * since every handler here uses them. When the suggestion list changes and the control is visible
 * with items, it selects the first item, focuses the list and simulates a Tab press. Picking an
 * item by mouse or Return copies its CompleteName into the search box and reruns the search, while
 * Escape clears the suggestions and returns focus to the box.
 */
using ValneviaUtilities.Visual;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DrataRa.Enums;
using DrataRa.ViewModels.PatientList;

namespace DrataRa.Views
{
    public class ResponsiveDropdownUserControl : DesertUserControl
    {
        protected DesertUserControl _control;
        protected ListView _list;

        public ResponsiveDropdownUserControl()
        {
            // Subscribing in the constructor means every instance, including both layout
            // subclasses, receives suggestion-list change events.
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ResponsiveDropDownSuggestionListChanged, this);
        }

        /// <summary>
        /// Respond to event changes
        /// </summary>
        /// <param name="appEvent">The event</param>
        /// <param name="parameter">The parameter sent with the event</param>
        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);
            // Nothing happens for other events, for a hidden control, or when the list is empty.
            if (appEvent == DesertEvent.ResponsiveDropDownSuggestionListChanged)
                if (IsVisible)
                    if (_list.Items.Count != 0)
                    {
                        _list.SelectedIndex = 0;
                        _list.Focus();
                        try
                        {
                            // A synthetic Tab key-down is sent through the input manager. Any
                            // exception it throws is swallowed, so the selection and focus set
                            // above still stand.
                            KeyEventArgs eKeyArgs = new KeyEventArgs(Keyboard.PrimaryDevice,
                                Keyboard.PrimaryDevice.ActiveSource,
                                0,
                                Key.Tab) { RoutedEvent = Keyboard.KeyDownEvent };
                            InputManager.Current.ProcessInput(eKeyArgs);
                        }
                        catch { }
                    }
        }

        private void CallTextSearching(string textToSearch)
        {     
            // A fresh search starts only after the old suggestions are cleared.
            var view = _control.GetParentOfType<PatientListManagerUserControl>();
            view.ViewModel.ClearSuggestions();            
            view.ViewModel.SearchPatients(textToSearch);            
        }

        public void suggestionList_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var view = _control.GetParentOfType<PatientListManagerUserControl>();
            // A click that leaves no item selected changes nothing.
            if ((sender as ListView).SelectedItem == null) return;
            SelectedItem selectedItem = (sender as ListView).SelectedItem as SelectedItem;
            view.ptbSearch.Text = selectedItem.CompleteName;
            view.ViewModel.ClearSuggestions();
            CallTextSearching(view.ptbSearch.Text);
        }

        public void suggestionList_KeyUp(object sender, KeyEventArgs e)
        {
            var view = _control.GetParentOfType<PatientListManagerUserControl>();
            if (e.Key == Key.Return)
            {
                // Null event args are passed, which the mouse handler never reads.
                suggestionList_MouseUp(sender, null);
            }
            if (e.Key == Key.Escape)
            {
                view.ViewModel.ClearSuggestions();                
                view.ptbSearch.Focus();
            }
        }
    }
}
