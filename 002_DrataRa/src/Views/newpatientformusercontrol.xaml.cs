/*
 * Patient entry form that fills the birth-date, smoking-end-date and smoking-duration combo boxes
 * with number lists, and keeps the height and weight text boxes to integer values within limits.
 * Typed characters, pasted clipboard text and changes that start at the beginning of the text all
 * go through HandleText, which picks its rule from the sender's Name and returns true when the
 * candidate text must be rejected. Feet and inches are converted together and must stay below 250,
 * metric height at most 250, and weight at most 450 (pounds are converted first when
 * CultureConfiguration.IsMetric is false). Each construction stores itself in the static Instance
 * property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using DrataRa.Helper;
using DrataRa.Helpers;

namespace DrataRa.Views
{
    /// <summary>
    /// Lógica de interacción para NewPatientFormUserControl.xaml
    /// </summary>
    public partial class NewPatientFormUserControl : DesertUserControl
    {
        /// <summary>
        /// Holds the most recently constructed form; every new construction overwrites it.
        /// </summary>
        internal static NewPatientFormUserControl Instance
        {
            get;
            private set;
        }

        public NewPatientFormUserControl()
        {
            InitializeComponent();
            SetComboBoxes();

            // The final argument true makes these handlers run even after the TextBox has marked
            // the command handled, so paste is still intercepted and checked.
            this.txtHeightMetric.AddHandler(CommandManager.PreviewExecutedEvent, new RoutedEventHandler(PreviewCommandExecute), true);
            this.txtFoot.AddHandler(CommandManager.PreviewExecutedEvent, new RoutedEventHandler(PreviewCommandExecute), true);
            this.txtInches.AddHandler(CommandManager.PreviewExecutedEvent, new RoutedEventHandler(PreviewCommandExecute), true);
            this.txtWeight.AddHandler(CommandManager.PreviewExecutedEvent, new RoutedEventHandler(PreviewCommandExecute), true);

            Instance = this;
        }

        private void SetComboBoxes()
        {
            // The day list starts with January's 31 days; CheckLeapYears rebuilds it from the
            // chosen month and year.
            this.cmbDay.ItemsSource = GetNumberOfDays(1, DateTime.Now.Year);
            this.cmbMonth.ItemsSource = this.GetMonths();
            this.cmbYear.ItemsSource = this.GetYears();
            this.cmbDayEndSmoke.ItemsSource = GetNumberOfDays(1, DateTime.Now.Year); ;
            this.cmbMonthEndSmoke.ItemsSource = this.GetMonths();
            this.cmbYearEndSmoke.ItemsSource = this.GetYears();
            // Smoking years may be 0, while months and cigarettes per day start at 1.
            this.cmbSmokingYears.ItemsSource = this.GetInterval(0, 100);
            this.cmbSmokingMonths.ItemsSource = this.GetInterval(1, 12);
            this.cmbCigarettesPerDay.ItemsSource = this.GetInterval(1, 100);
        }

        /// <summary>
        /// Both bounds are inclusive: GetInterval(1, 12) gives 1 to 12, and _from greater than _to
        /// gives an empty list.
        /// </summary>
        private IEnumerable GetInterval(int _from, int _to)
        {
            List<int> l = new List<int>();
            for (int i = _from; i <= _to; i++)
            {
                l.Add(i);
            }
            return l;
        }

        /// <summary>
        /// Newest year first, counting down to 1900 inclusive.
        /// </summary>
        private IEnumerable GetYears()
        {
            List<int> l = new List<int>();
            for (int y = DateTime.Now.Year; y >= 1900; y--)
            {
                l.Add(y);
            }
            return l;
        }
        private IEnumerable GetMonths()
        {
            List<int> l = new List<int>();
            for (int y = 1; y <= 12; y++)
            {
                l.Add(y);
            }
            return l;
        }

        /// <summary>
        /// Month numbers outside 1 to 12 fall to the default of 30 days. February follows the
        /// Gregorian leap rule: 2024 gives 29, 1900 gives 28 (divisible by 100 but not 400), 2000
        /// gives 29.
        /// </summary>
        private IEnumerable GetNumberOfDays(int month, int year)
        {
            List<int> l = new List<int>();
            int days = 31;
            switch (month)
            {
                case 1:
                case 3:
                case 5:
                case 7:
                case 8:
                case 10:
                case 12:
                    {
                        days = 31;
                        break;
                    }
                case 2:
                    {
                        days = 28;
                        if (year % 4 == 0)
                        {
                            if (year % 100 != 0)
                                days = 29;
                            else if (year % 400 == 0)
                                days = 29;
                        }
                        break;
                    }
                default:
                    {
                        days = 30;
                        break;
                    }
            }

            for (int d = 1; d <= days; d++)
            {
                l.Add(d);
            }
            return l;
        }

        private void CheckLeapYears(object sender, EventArgs e)
        {
            int month;
            // Empty or unparsable month text leaves 0, which falls back to January; a missing year
            // falls back to the current year.
            int.TryParse(cmbMonth.Text, out month);
            if (month == 0)
            {
                month = 1;
            }

            int year;
            int.TryParse(cmbYear.Text, out year);
            if (year == 0)
            {
                year = DateTime.Now.Year;
            }
            cmbDay.ItemsSource =GetNumberOfDays(month, year);

        }

        private void GenericPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!(sender is TextBox))
                return;

            // Any non-integer chunk is refused before the resulting text is even built.
            e.Handled = !RegexService.Instance.IsInteger(e.Text);
            if (e.Handled)
                return;

            string txt = (sender as TextBox).Text;
            string sel = (sender as TextBox).SelectedText;
            var pos = (sender as TextBox).SelectionStart;
            // Builds the text as it would look after the keystroke: with "58" and "8" selected at
            // position 1, typing "9" gives "59".
            txt = txt.Remove(pos, sel.Length);
            txt = txt.Insert(pos, e.Text);
            e.Handled = HandleText((sender as TextBox).Name, txt);
        }

        /// <summary>
        /// Returns true to reject the candidate text. Unknown names and text that does not parse
        /// are accepted (false).
        /// </summary>
        private bool HandleText(string Name, string text)
        {
            // Pairs the candidate value for the field being edited with the current text of the
            // other field, so typing 8 feet while inches holds 2 checks 8 ft 2 in; an unparsable
            // field counts as 0.
            bool CorrectHeight()
            {
                int.TryParse(Name == nameof(txtFoot) ? text : txtFoot.Text, out int feetValue);
                int.TryParse(Name == nameof(txtInches) ? text : txtInches.Text, out int inchesValue);
                return MeasurementUnitConverter.ImperialToMetric_Length(feetValue, inchesValue) < 250;
            }

            switch (Name)
            {
                case nameof(txtFoot):
                    if (int.TryParse(text, out int foot))
                    {
                        // Feet outside 1 to 8 are rejected outright; within range they are
                        // rejected only if the combined height reaches 250.
                        if (foot <= 8 && foot >= 1)
                        {
                            return !CorrectHeight();
                        }
                        return true;
                    }
                    break;
                case nameof(txtInches):
                    if (int.TryParse(text, out int inches))
                    {
                        if (inches <= 11 && inches >= 0)
                        {
                            return !CorrectHeight();
                        }
                        return true;
                    }
                    break;
                case nameof(txtHeightMetric):
                    // A result of 0 skips the limit check and is accepted.
                    var cmHeight = MeasurementUnitConverter.GetStringToDouble(text, 0);
                    if (cmHeight != 0)
                    {
                        return cmHeight > 250;
                    }
                    break;
                case nameof(txtWeight):
                    var cmWeight = MeasurementUnitConverter.GetStringToDouble(text, 0);
                    if (cmWeight != 0)
                    {
                        // The 450 limit applies to the value directly in metric cultures, and to
                        // the value after PoundtoKg otherwise.
                        if (CultureConfiguration.IsMetric)
                            return cmWeight > 450;
                        else
                            return MeasurementUnitConverter.PoundtoKg(cmWeight) > 450;
                    }
                    break;
                default:
                    break;
            }
            return false;
        }
        private void PreviewCommandExecute(object sender, RoutedEventArgs e)
        {
            if (!(sender is TextBox))
                return;

            // Only paste is inspected. Non-integer clipboard text blocks the paste; integer text
            // is checked on its own, not merged with the existing text or selection.
            if ((e as ExecutedRoutedEventArgs).Command == ApplicationCommands.Paste)
            {
                string text = Clipboard.GetText();
                if (int.TryParse(text, out int val))
                {
                    e.Handled = HandleText((sender as TextBox).Name, text);
                }
                else
                {
                    e.Handled = true;
                }
            }
        }

        private void General_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Selecting everything on focus lets the next keystroke replace the whole value.
        /// </summary>
        private void General_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox)?.SelectAll();
        }

        private void GenericTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!(sender is TextBox))
                return;

            if (e.Changes.Count == 0)
                return;

            // A change at offset 0 is checked against the complete text, and rejected text is
            // replaced with "0".
            foreach (var item in e.Changes)
            {
                //ignore written characters, handle only direct changes like copy/paste
                if (item.Offset > 0)
                    return;
            }

            if (HandleText((sender as TextBox).Name, (sender as TextBox).Text))
                (sender as TextBox).Text = "0";
        }
    }
}
