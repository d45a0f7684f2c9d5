/*
 * Code-behind for a patient details form whose birth-date and smoking-date fields are typed into
 * separate day, month and year text boxes. Preview handlers build the text a box would hold after
 * a keystroke and cancel the keystroke when that text fails a character or range check. Focus and
 * key-up handlers then repair values after the fact: they fill defaults, zero-pad, clear bad
 * input, or clamp the day to the month's length. A combo box selection change is passed on through
 * OnSmokerStatusChanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;



namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for PatientGeneralInfoUserControl.xaml
    /// </summary>
    public partial class PatientGeneralInfoUserControl : DesertUserControl
    {
        /// <summary>
        /// Raised with no arguments from ComboBox_SelectionChanged, so listeners must read the new
        /// state themselves.
        /// </summary>
        public event Action OnSmokerStatusChanged;

        public PatientGeneralInfoUserControl()
        {
            InitializeComponent();
        }

        private void BirthDate_LostFocus(object sender, RoutedEventArgs e)
        {
            // All three birth-date boxes are checked together whenever any one of them loses
            // focus.
            DateValidation(txtBirthDay, txtBirthMonth, txtBirthYear);
        }

        /// <summary>
        /// Any box whose text does not parse as an integer, including empty text, is reset to a
        /// default: "1" for the first two boxes and "2000" for the third. Parsed values are not
        /// range-checked here.
        /// </summary>
        private void DateValidation(TextBox ddControl, TextBox yyControl, TextBox yyyyControl)
        {
            int dd;
            if (!int.TryParse(ddControl.Text, out dd))
                ddControl.Text = "1";

            int yy;
            if (!int.TryParse(yyControl.Text, out yy))
                yyControl.Text = "1";

            int yyyy;
            if (!int.TryParse(yyyyControl.Text, out yyyy))
                yyyyControl.Text = "2000";
        }

        /// <summary>
        /// Matches a run of any characters other than digits, dot and minus, so IsTextAllowed
        /// passes "12-3" and fails "1a".
        /// </summary>
        private readonly Regex regexForNum = new Regex("[^0-9.-]+");
        /// <summary>
        /// Matches any single non-digit character.
        /// </summary>
        private readonly Regex regexForTwoDigit = new Regex("[^0-9]");

        private bool IsTextAllowed(string text)
        {
            return !regexForNum.IsMatch(text);
        }
        /// <summary>
        /// Validates a keystroke against the text the box would hold after it; setting Handled to
        /// true discards the keystroke.
        /// </summary>
        private void General_IntegerAllowe_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !(IsTextAllowed(e.Text));

            if (e.Handled)
                return;

            // If there is a selection, the typed text replaces it, as the TextBox itself would.
            // For example, with "19" and the "9" selected, typing "5" yields "15".
            TextBox txtBox = sender as TextBox;
            int caretIndex = 0;
            string text = "";
            if (txtBox.SelectionLength == 0)
            {
                caretIndex = txtBox.CaretIndex;
                text = txtBox.Text;
            }
            else
            {
                caretIndex = txtBox.SelectionStart;
                text = txtBox.Text.Remove(caretIndex, txtBox.SelectionLength);
            }

            text = text.Insert(caretIndex, e.Text);
            // Dots and commas get past the character regex but are rejected here, so only whole
            // numbers remain.
            if (text.Contains('.') || text.Contains(','))
            {
                e.Handled = true;
                return;
            }

            double number;
            if (!double.TryParse(text, out number))
            {
                e.Handled = true;
                return;
            }

            // The range limits depend on the source box's name, and boxes not listed accept any
            // whole number. Day and month ranges exclude zero and negatives.
            switch ((e.Source as TextBox).Name)
            {
                case "txtBirthDay":
                case "txtSmokingDay":
                    e.Handled = (number <= 0 || number >= 32);
                    break;
                case "txtBirthMonth":
                case "txtSmokingMonth":
                case "txtSmokingMonths":
                    e.Handled = (number <= 0 || number > 12);
                    break;
                case "txtBirthYear":
                case "txtSmokingYear":
                    // The year is range-checked only once it has four digits, so partial entries
                    // such as "19" are allowed while typing. Both "1900" and "1899" are rejected
                    // because the lower bound is exclusive.
                    if (text.Length == 4)
                        e.Handled = (number <= 1900 || number > DateTime.Now.Year);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only digits get through; range checks are left to the TextChanged and LostFocus
        /// handlers.
        /// </summary>
        private void TxtDoubleDigit_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = regexForTwoDigit.IsMatch(e.Text);
        }

        private void TxtDoubleDigit_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            if (txtBox != null)
            {
                // The handler detaches itself before assigning Text, because that assignment would
                // raise TextChanged and re-enter this handler. It is re-attached once the edit is
                // done.
                txtBox.TextChanged -= TxtDoubleDigit_TextChanged;
                int value;
                // A day outside 1–31 or a month outside 1–12 clears the box. Other box names are
                // only cleared for non-numeric text.
                if (int.TryParse(txtBox.Text, out value))
                {
                    if (txtBox.Name == "txtBirthDay")
                    {
                        if (value < 1 || value > 31)
                        {
                            txtBox.Text = "";
                        }
                    }
                    else if (txtBox.Name == "txtBirthMonth")
                    {
                        if (value < 1 || value > 12)
                        {
                            txtBox.Text = "";
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(txtBox.Text)) // Clear invalid input
                    {
                        txtBox.Text = "";
                    }
                }
                txtBox.TextChanged += TxtDoubleDigit_TextChanged;
            }
        }

        /// <summary>
        /// On leaving the box, a valid day or month is zero-padded (for example "7" becomes "07")
        /// and an out-of-range value is cleared. Non-numeric text is left unchanged.
        /// </summary>
        private void TxtDoubleDigit_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            int value;
            if (txtBox != null && int.TryParse(txtBox.Text, out value) )
            {
                if (txtBox.Name == "txtBirthDay")
                {
                    if (value >= 1 && value <= 31)
                    {
                        txtBox.Text = value.ToString("00");
                    }
                    else
                    {
                        txtBox.Text = ""; // Clear invalid input
                    }
                }
                else if (txtBox.Name == "txtBirthMonth")
                {
                    if (value >= 1 && value <= 12)
                    {
                        txtBox.Text = value.ToString("00");
                    }
                    else
                    {
                        txtBox.Text = ""; // Clear invalid input
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same simulate-then-validate approach as the integer handler, but allows the
        /// current culture's decimal separator.
        /// </summary>
        private void Allowed_Decimals_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var textBox = sender as TextBox;
            var newText = textBox.Text;
            var selectionStart = textBox.SelectionStart;
            var selectionLength = textBox.SelectionLength;

            var simulatedText = newText
                .Remove(selectionStart, selectionLength)
                .Insert(selectionStart, e.Text);

            e.Handled = !IsTextValidForCulture(simulatedText);
        }
        /// <summary>
        /// The pattern is rebuilt from the culture's separator on each call, and at most one
        /// separator is allowed. With "." as the separator, "1.5" passes, "1.5.2" fails, and empty
        /// text passes.
        /// </summary>
        private bool IsTextValidForCulture(string text)
        {
            var regex = new Regex($@"^[0-9{CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator}]*$");

            if (!regex.IsMatch(text) ||
                text.Count(c => c == CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0]) > 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns whether the parts form a real date by letting the DateTime constructor throw on
        /// invalid parts. For example, 29 February 2023 gives false.
        /// </summary>
        private bool IsValidDate(int dd, int mm, int yy)
        {
            try
            {
                new DateTime(yy, mm, dd);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Lists the years from the current year down to 1900 inclusive.
        /// </summary>
        private IEnumerable<int> GetYears()
        {
            var list = new List<int>();
            for (var i = DateTime.Now.Year; i >= 1900; i--)
            {
                list.Add(i);
            }
            return list;
        }

        private IEnumerable<int> GetMonths()
        {
            var list = new List<int>();
            for (var i = 1; i <= 12; i++)
            {
                list.Add(i);
            }
            return list;
        }

        /// <summary>
        /// Returns the month length under the Gregorian leap rule: 2024 and 2000 give 29 days for
        /// February, while 1900 and 2023 give 28. Any month number outside the listed cases gets
        /// 30.
        /// </summary>
        private int GetNumberOfDays(int month, int year)
        {
            int daysInMonth = 0;
            switch (month)
            {
                case 1:
                case 3:
                case 5:
                case 7:
                case 8:
                case 10:
                case 12:
                    daysInMonth = 31;
                    break;
                case 2:
                    daysInMonth = 28;
                    if (year % 4 == 0)
                    {
                        if (year % 100 != 0)
                            daysInMonth = 29;
                        else if (year % 400 == 0)
                            daysInMonth = 29;
                    }
                    break;
                default:
                    daysInMonth = 30;
                    break;
            }
            return daysInMonth;
        }

        /// <summary>
        /// Clamps the day box to the length of the chosen month. A birth-date box selects the birth
        /// group, and any other box selects the smoking group.
        /// </summary>
        private void CheckLeapYears(object sender)
        {
            if (!(sender is TextBox))
                return;

            TextBox txtBox = sender as TextBox;
            bool isBirthDateTextbox = (txtBox.Name == "txtBirthDay" || txtBox.Name == "txtBirthMonth" || txtBox.Name == "txtBirthYear");

            TextBox txtDay = null;
            TextBox txtMonth = null;
            TextBox txtYear = null;

            if (isBirthDateTextbox)
            {
                txtDay = txtBirthDay;
                txtMonth = txtBirthMonth;
                txtYear = txtBirthYear;
            }
            else
            {
                txtDay = txtSmokingDay;
                txtMonth = txtSmokingMonth;
                txtYear = txtSmokingYear;
            }

            // An unparsed or zero month counts as January, and an unparsed or zero year counts as
            // the current year. For example, month 2, year 2023 and day 30 turns the day into
            // "28", which is not zero-padded.
            int month;
            int.TryParse(txtMonth.Text, out month);
            if (month == 0)
                month = 1;

            int year;
            int.TryParse(txtYear.Text, out year);
            if (year == 0)
                year = DateTime.Now.Year;

            int daysInMonth = GetNumberOfDays(month, year);

            int day;
            if (int.TryParse(txtDay.Text, out day) && day > daysInMonth)
            {
                txtDay.Text = daysInMonth.ToString();
            }
        }

        private void GeneralDate_KeyUp(object sender, KeyEventArgs e)
        {
            CheckLeapYears(sender);
        }

        /// <summary>
        /// Selecting all text on focus means the next keystroke replaces the whole value, and the
        /// preview handler validates the result.
        /// </summary>
        private void General_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
                (sender as TextBox).SelectAll();
        }

        private void ComboBox_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnSmokerStatusChanged?.Invoke();
        }

        /// <summary>
        /// An empty box becomes "0". For the smoking year, that "0" then fails the 1900 check, so
        /// an empty smoking year ends as "2000".
        /// </summary>
        private void General_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!(sender is TextBox))
                return;

            TextBox txtBox = sender as TextBox;
            if (string.IsNullOrEmpty(txtBox.Text))
                txtBox.Text = "0";

            if (txtBox.Name == "txtSmokingYear")
            {
                if (string.IsNullOrEmpty(txtBox.Text))
                    txtBox.Text = "2000";
                else
                {
                    int year;
                    if (!int.TryParse(txtBox.Text, out year) || year < 1900)
                        txtBox.Text = "2000";
                }
            }
        }

        /// <summary>
        /// Pasting does not raise PreviewTextInput, so pasted text goes through the same character
        /// filter here. Only the characters are checked, not the ranges.
        /// </summary>
        private void textBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Paste)
            {
                if (Clipboard.ContainsText())
                {
                    string clipboardText = Clipboard.GetText();
                    e.Handled = !IsTextAllowed(clipboardText);
                }
            }
        }
    }
}
