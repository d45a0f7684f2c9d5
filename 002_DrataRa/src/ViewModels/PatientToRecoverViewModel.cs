/*
 * Represents one deleted patient in the recovery list, with a selection flag and a lazily filled
 * list of that patient's deleted trials. Setting Selected to false clears the selection of every
 * loaded trial. A selection made by the user raises ListElementHasBeenSelected, while SetSelection
 * changes the flag without raising it. Opening the row the first time resolves a recovery unit of
 * work, and LoadTrials rebuilds Trials from the sessions that unit returns, keeping only deleted
 * trials.
 */
namespace DrataRa.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using BradeRio;
    using Enums;
    using Services.UnitsOfWork;

    /// <summary>A deleted patient in the recovery list, with the deleted trials of its sessions (loaded when opened).</summary>
    public class PatientToRecoverViewModel : DesertViewModel
    {
        private bool selected;
        private bool isOpen;
        /// <summary>
        /// Set to true only for the duration of SetSelection, so that the Selected setter skips the
        /// application event.
        /// </summary>
        private bool automaticSelection;

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime BirthDate { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// When false, opening the row toggles IsOpen but never queries for trials.
        /// </summary>
        public bool IsOpenArrowEnabled { get; set; }
        public bool CodeAlreadyExistsInDB { get; set; }

        /// <summary>
        /// While this collection is empty, each opening of the row queries again, so a patient with
        /// no deleted trials is looked up on every open.
        /// </summary>
        public ObservableCollection<TrialToRecoverViewModel> Trials { get; } = new();

        public bool Selected
        {
            get => selected;
            set
            {
                // The steps below do not depend on whether the value actually changed, so setting
                // the same value again still cascades and notifies.
                ChangeProperty(ref selected, value);

                // a trial can only come back with its patient
                if (!value)
                {
                    foreach (var trial in Trials)
                        trial.SetSelection(false);
                }

                if (!automaticSelection)
                {
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.ListElementHasBeenSelected);
                }
            }
        }

        public bool IsOpen
        {
            get => isOpen;
            set => ChangeProperty(ref isOpen, value);
        }

        /// <summary>
        /// The getter builds a new command on every read; the command flips Selected through the
        /// notifying path.
        /// </summary>
        public SimpleCommand SelectPatientCommand => new SimpleCommand(() => Selected = !Selected);

        public SimpleCommand OpenArrowCommand => new SimpleCommand(ToggleTrials);

        /// <summary>
        /// Used for programmatic changes, where listeners of ListElementHasBeenSelected must not be
        /// told.
        /// </summary>
        public void SetSelection(bool value)
        {
            automaticSelection = true;
            Selected = value;
            automaticSelection = false;
        }

        /// <summary>
        /// Closing keeps the loaded trials, so reopening a row that already has trials shows them
        /// without a new query.
        /// </summary>
        private async Task ToggleTrials()
        {
            IsOpen = !IsOpen;
            if (IsOpen && Trials.Count == 0 && IsOpenArrowEnabled)
            {
                // The using declaration disposes the unit of work only after LoadTrials has
                // finished awaiting.
                using var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IRecoveryPatientsUnitOfWork>();
                await LoadTrials(unitOfWork);
            }
        }

        /// <summary>
        /// The caller owns the unit of work and disposes it. Clearing first means a repeated call
        /// replaces the list rather than appending to it.
        /// </summary>
        internal async Task LoadTrials(IRecoveryPatientsUnitOfWork unitOfWork)
        {
            Trials.Clear();
            foreach (var session in await unitOfWork.GetPatientSessionsWithTrials(Id))
            {
                // Trials are ordered by date within each session, and sessions keep the order the
                // query returns them in.
                foreach (var trial in session.Trials.Where(t => t.Deleted).OrderBy(t => t.DateAndTime))
                {
                    // For example, a non-spirometry trial gets Pre as its TrialCode, yet its
                    // SessionTypePrePostText stays empty.
                    var prePost = (trial as TrialSpiro)?.PrePostTrial ?? PrePostTrialCode.Pre;
                    Trials.Add(new TrialToRecoverViewModel
                    {
                        Id = trial.Id,
                        SessionId = session.Id,
                        Date = trial.DateAndTime.ToString("g"),
                        Type = trial.TrialType,
                        SessionType = session.SessionType,
                        TrialCode = prePost,
                        SessionTitleText = session.DateAndTime.ToString("g"),
                        SessionTypeText = trial.TrialType.ToString(),
                        SessionTypePrePostText = trial is TrialSpiro ? prePost.ToString() : string.Empty,
                        OriginPatient = this
                    });
                }
            }
        }
    }
}
