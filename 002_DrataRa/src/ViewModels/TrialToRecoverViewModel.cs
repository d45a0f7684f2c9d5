/*
 * Row view model for one deleted trial shown under its patient in the recovery list. Selecting a
 * trial also selects its origin patient, and every change not made through SetSelection broadcasts
 * ListElementHasBeenSelected so the recovery view model recomputes whether anything is selected.
 */
namespace DrataRa.ViewModels
{
    using System;
    using BradeRio;
    using Enums;

    public class TrialToRecoverViewModel : DesertViewModel
    {
        public int Id { get; set; }
        public int? SessionId { get; set; }
        public string Date { get; set; }
        public TrialTypeCode Type { get; set; }
        public SessionType SessionType { get; set; }
        public PrePostTrialCode TrialCode { get; set; }

        private bool selected;
        public bool Selected
        {
            get => selected;
            set
            {
                // Selecting a trial selects its patient as well; deselecting it leaves the
                // patient's selection unchanged.
                ChangeProperty(ref selected, value);

                if (value)
                {
                    OriginPatient?.SetSelection(true);
                }

                // Changes made through SetSelection skip the broadcast, which avoids one event per
                // row during a bulk update.
                if (!AutomaticSelection)
                {
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.ListElementHasBeenSelected);
                }
            }
        }
       
        public string SessionTitleText { get; set; }

        public string SessionTypeText { get; set; }

        public string SessionTypePrePostText { get; set; }

        /// <summary>
        /// Each read creates a command that toggles Selected, which goes through the full setter
        /// including the broadcast.
        /// </summary>
        public SimpleCommand SelectTrialCommand =>
            new SimpleCommand(() => Selected = !Selected);

        private bool AutomaticSelection;

        /// <summary>
        /// The flag is set only while Selected is assigned, so only this one assignment runs
        /// silently.
        /// </summary>
        public void SetSelection(bool value)
        {
            AutomaticSelection = true;

            Selected = value;

            AutomaticSelection = false;
        }

        public PatientToRecoverViewModel OriginPatient { get; set; }

        public TrialToRecoverViewModel() { }
    }
}
