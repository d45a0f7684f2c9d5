/*
 * Drives a date-filter popup with a from calendar and a to calendar. It turns preset buttons and
 * calendar clicks into a FromDate/ToDate pair on FiltersViewModel and marks the chosen range on
 * both calendars. Presets and restored configurations go through SetCalendarsRanges, which
 * detaches the SelectedDatesChanged handlers while it changes the selection and reattaches them
 * afterwards, so code-driven selection never re-enters the click handlers. User clicks reach the
 * two handlers, which switch the filter to FromTo, keep the endpoints in fromDate and toDate, and
 * push them to the view model through FromToSetRange.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DrataRa.Enums;
using DrataRa.Helpers;
using DrataRa.Models;
using DrataRa.Services;
using DrataRa.ViewModels.PatientList;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for FiltersUserControl.xaml
    /// </summary>
    public partial class FiltersUserControl : DesertUserControl
    {
        /// <summary>
        /// Endpoints of the FromTo range built from calendar clicks; null until a day is picked,
        /// and reset when a preset filter turns into FromTo or the FromTo button is pressed.
        /// </summary>
        private DateTime? fromDate;
        private DateTime? toDate;

        /// <summary>
        /// Rational: configurated manually from Code Behind and not from design-time to avoid Deadlocks from Language Change Event.
        /// </summary>
        private FiltersViewModel ViewModel { get; }

        /// <summary>
        /// InitializeComponent is not called here and ViewModel stays null, so the control cannot
        /// work at runtime through this constructor.
        /// </summary>
        public FiltersUserControl() : base(DesertEvent.KeyPressed)
        {
            // empty constructor required in order to show designer
        }

        /// <summary>
        /// Unlike the configuration constructor, this one neither restores a calendar selection on
        /// Loaded nor wires the confirm/cancel button.
        /// </summary>
        public FiltersUserControl(FiltersViewModel viewModel) : base(DesertEvent.KeyPressed)
        {
            InitializeComponent();
            ViewModel = viewModel;
            this.DataContext = ViewModel;
        }

        public FiltersUserControl(FiltersConfiguration config) : base(DesertEvent.KeyPressed)
        {
            // The language is set before InitializeComponent so the calendars it creates inherit
            // the chosen culture for month and day names.
            string cultureName = CultureConfiguration.CurrentChosenLanguage.IetfLanguageTag;
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(cultureName);
            InitializeComponent();
            // The selection is restored on Loaded, once the calendars exist; the preset and FromTo
            // cases need config.FromDate and config.ToDate to hold values.
            Loaded += (a, b) =>
            {
                if (config != null)
                {
                    switch (config.DateFilter)
                    {
                        case DateFilterType.LastWeek:
                        case DateFilterType.LastMonth:
                        case DateFilterType.SingleDay:
                            // SingleDay puts the from calendar in SingleDate mode; the other
                            // presets select the whole range on both calendars.
                            SetCalendarsRanges(config.FromDate.Value, config.ToDate.Value, config.DateFilter == DateFilterType.SingleDay ? CalendarSelectionMode.SingleDate : CalendarSelectionMode.MultipleRange);
                            break;

                        case DateFilterType.FromTo:
                            {
                                // Only FromTo seeds the fields, so a later click on one calendar
                                // keeps the restored opposite endpoint.
                                this.fromDate = config.FromDate.Value;
                                this.toDate = config.ToDate.Value;
                                SetCalendarsRanges(this.fromDate.Value, this.toDate.Value, CalendarSelectionMode.MultipleRange);
                            }
                            break;
                    }
                }
                else
                {
                    // This is being calculated EVERY TIME the filters page opens: doesn't matter for performance (although it still runs)
                    var monthPrev = DateTime.Today.AddMonths(-1);
                    // With no configuration the from calendar opens on the first day of the
                    // previous month, and neither calendar can browse past today.
                    this.fromCalendar.DisplayDate = new DateTime(monthPrev.Year, monthPrev.Month, 1); // first day of month prior
                    this.fromCalendar.DisplayDateEnd = DateTime.Today;
                    this.toCalendar.DisplayDateEnd = DateTime.Today;
                }
            };

            ViewModel = new FiltersViewModel(config);
            this.DataContext = ViewModel;
            // The left half of the button confirms and the right half cancels, both through the
            // view model commands.
            btnConfirmCancel.LeftButtonMouseUp = () => ViewModel.ConfirmCommand.Execute(null);
            btnConfirmCancel.RightButtonMouseUp = () => ViewModel.CancelCommand.Execute(null);
        }

        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);
            switch (appEvent)
            {
                case DesertEvent.KeyPressed:
                    // KeyPressed is the event passed to the base constructor; its parameter is
                    // cast to KeyEventArgs.
                    OnKeyPressed(null, (KeyEventArgs)parameter);
                    break;
            }
        }

        #region Events

        private void OnKeyPressed(object sender, KeyEventArgs e)
        {
            // The IsVisible check stops Escape from closing the popup while this control is
            // hidden.
            if (e.Key == Key.Escape && IsVisible)
            {
                PopupUtility.ClosePopup();
            }
        }

        private void LastDayClick(object sender, MouseButtonEventArgs e)
        {
            this.ClearCalendars();
        }

        private void LastWeekClick(object sender, MouseButtonEventArgs e)
        {
            // Seven days including today. When the click deselects the button, isSelected is false
            // and the calendars are only cleared.
            SetCalendarsRanges(DateTime.Now.AddDays(-6), DateTime.Now, CalendarSelectionMode.MultipleRange, (sender as BaseDesertSecondaryMenuButton).IsSelected);
        }

        private void LastMonthClick(object sender, MouseButtonEventArgs e)
        {
            SetCalendarsRanges(DateTime.Now.AddMonths(-1), DateTime.Now, CalendarSelectionMode.MultipleRange, (sender as BaseDesertSecondaryMenuButton).IsSelected);
        }

        private void SingleDayClick(object sender, MouseButtonEventArgs e)
        {
            SetCalendarsRanges(DateTime.Now, DateTime.Now, CalendarSelectionMode.SingleDate, (sender as BaseDesertSecondaryMenuButton).IsSelected);
        }

        private void FromToClick(object sender, MouseButtonEventArgs e)
        {
            // Switches the from calendar back to range mode and forgets both endpoints, so the
            // next click starts a new range.
            fromCalendar.SelectionMode = CalendarSelectionMode.MultipleRange;
            ClearCalendars();
            this.toDate = this.fromDate = null;
            this.ViewModel.ToDate = this.ViewModel.FromDate = null;
        }

        private void RemoveFiltersClick(object sender, MouseButtonEventArgs e)
        {
            ClearCalendars();
        }

        private void SetCalendarsRanges(DateTime fromDate, DateTime toDate, CalendarSelectionMode? fromCalendarSelectionMode = null, bool isSelected = true)
        {
            // The handlers are detached first so that changing the mode, clearing and selecting do
            // not call FromCalendarSelectedDatesChanged, which would call FromToSetRange and come
            // back here.
            ChangeCallbackSubscription(false);
            if (fromCalendarSelectionMode.HasValue)
            {
                fromCalendar.SelectionMode = fromCalendarSelectionMode.Value;
            }

            // Passes false because the handlers are already detached; with true, ClearCalendars
            // would reattach them here and the final reattach would subscribe them twice.
            ClearCalendars(removeCallbacksFromCalendars: false);

            // A deselected preset leaves the calendars empty.
            if (!isSelected)
            {
                ChangeCallbackSubscription(true);
                return;
            }

            // Checks the view model's filter, not the mode argument: SingleDay selects only
            // fromDate on the from calendar, and every other filter marks the full range on both
            // calendars.
            if (ViewModel.DateFilter == DateFilterType.SingleDay)
            {
                fromCalendar.SelectedDate = fromDate;
            }
            else
            {
                fromCalendar.SelectedDates.AddRange(fromDate, toDate);
                toCalendar.SelectedDates.AddRange(fromDate, toDate);
            }

            ChangeCallbackSubscription(true);
        }

        private void ClearCalendars(bool removeCallbacksFromCalendars = true)
        {
            // Called alone, it detaches and reattaches the handlers around the clear; callers that
            // have already detached them pass false.
            if (removeCallbacksFromCalendars)
            {
                ChangeCallbackSubscription(false);
            }

            fromCalendar.SelectedDates.Clear();
            toCalendar.SelectedDates.Clear();

            if (removeCallbacksFromCalendars)
            {
                ChangeCallbackSubscription(true);
            }
        }

        private void FromCalendarSelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            // SingleDay setup
            if (ViewModel.DateFilter == DateFilterType.SingleDay)
            {
                // An empty AddedItems comes from clearing or deselecting and is ignored.
                if (e.AddedItems.Count == 0)
                {
                    return;
                }

                // A single day becomes a one-day interval: picking day D sets FromDate to D and
                // ToDate to D plus one day.
                this.ViewModel.FromDate = (DateTime)e.AddedItems[0];
                this.ViewModel.ToDate = ((DateTime)e.AddedItems[0]).AddDays(1);
                this.ViewModel.IsConfirmEnabled = true;
                return;
            }

            // Ignored if I'm erasing filters
            if (e.AddedItems.Count == 0)
            {
                return;
            }

            List<DateTime> dates = new List<DateTime>();
            // A false result means a dragged range has already been applied, so the single-click
            // logic below is skipped.
            if (!CommonSelectedDatesChangedCallback(dates, e.AddedItems))
            {
                return;
            }

            // A click on the from calendar sets the start; if the end is unset or not after it,
            // the range collapses to that day. With toDate on the 10th, clicking the 12th sets
            // both endpoints to the 12th.
            this.fromDate = dates[0];
            if (this.toDate == null || this.fromDate >= this.toDate)
            {
                this.toDate = this.fromDate;
            }

            FromToSetRange();
        }

        private void ToCalendarSelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
            {
                return;
            }

            List<DateTime> dates = new List<DateTime>();
            if (!CommonSelectedDatesChangedCallback(dates, e.AddedItems))
            {
                return;
            }

            // Mirrors the from calendar: the end moves, and the start follows it back when the
            // start would lie after the end.
            this.toDate = dates[0];
            if (this.fromDate == null || this.toDate <= this.fromDate)
            {
                this.fromDate = this.toDate;
            }

            FromToSetRange();
        }

        private bool CommonSelectedDatesChangedCallback(List<DateTime> dateList, IList addedDatesList)
        {
            // The result stays true only for a single clicked day; the caller then sets one
            // endpoint itself.
            bool clickedOnce = true;
            // Any calendar click turns a preset filter into FromTo and drops the endpoints left
            // over from it.
            if (this.ViewModel.DateFilter != DateFilterType.FromTo)
            {
                this.toDate = this.fromDate = null;
                this.ViewModel.DateFilter = DateFilterType.FromTo;
            }
            foreach (DateTime item in addedDatesList)
            {
                dateList.Add(item);
            }
            // For calendars whose selection is from bottom to top
            if (dateList[0] > dateList[dateList.Count - 1])
            {
                // A drag from a later day to an earlier one arrives in descending order, and
                // reversing puts the earliest day first; the callers ensure the list is not empty.
                dateList.Reverse();
            }

            // More than one day means a drag: its ends become the range, which is applied here.
            if (dateList.Count != 1)
            {
                this.fromDate = dateList[0];
                this.toDate = dateList[dateList.Count - 1];
                FromToSetRange();
                clickedOnce = false;
            }

            return clickedOnce;
        }

        private void ChangeCallbackSubscription(bool subscribe)
        {
            // Each detach must be matched by one attach; attaching twice would run each handler
            // twice per selection change.
            if (subscribe)
            {
                this.fromCalendar.SelectedDatesChanged += FromCalendarSelectedDatesChanged;
                this.toCalendar.SelectedDatesChanged += ToCalendarSelectedDatesChanged;
            }
            else
            {
                this.fromCalendar.SelectedDatesChanged -= FromCalendarSelectedDatesChanged;
                this.toCalendar.SelectedDatesChanged -= ToCalendarSelectedDatesChanged;
            }
        }

        private void FromToSetRange()
        {
            // Both fields must hold values here. The filter is FromTo by now, so
            // SetCalendarsRanges marks the full range on both calendars.
            this.ViewModel.FromDate = this.fromDate.Value;
            this.ViewModel.ToDate = this.toDate.Value;
            this.ViewModel.IsConfirmEnabled = true;

            SetCalendarsRanges(this.fromDate.Value, this.toDate.Value, CalendarSelectionMode.MultipleRange);
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
            // A calendar keeps mouse capture after a click; releasing it lets the next click reach
            // other controls directly.
            if (Mouse.Captured is Calendar || Mouse.Captured is CalendarItem)
            {
                Mouse.Capture(null);
            }
        }
        #endregion Events
    }
}
