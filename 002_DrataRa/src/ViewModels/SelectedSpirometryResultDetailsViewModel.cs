/*
 * Extends the spirometry pictogram view model for the detail view of a selected session. It
 * enables notes only when the session has undeleted trials. It subscribes to the report-saved and
 * interpretation-saved events at construction. When either event arrives it rebuilds the base
 * properties, enables notes and refreshes the interpretation. UnsubscribeFromEvents removes both
 * subscriptions.
 */
using BradeRio;
using System.Linq;
using DrataRa.Enums;
using DrataRa.ViewModels.Elements;

namespace DrataRa.ViewModels
{
	public class SelectedSpirometryResultDetailsViewModel : SpirometryPictogramViewModel
	{
		private bool isNotesEnabled;
		private string _alertePC20;

		public SelectedSpirometryResultDetailsViewModel(SessionSpiro session, TrialTypeCode trialType)
            : base(session, true)
        {
			// A session whose trials are all deleted starts with notes disabled.
			IsNotesEnabled = session.GetUndeletedTrials().Any();

            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ReportSaved, this);
			AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.SOInterpretationSaved, this);
        }

		/// <summary>
		/// Removes both event subscriptions made by the constructor, so this instance stops
		/// reacting to those events.
		/// </summary>
		internal void UnsubscribeFromEvents()
		{
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.ReportSaved, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.SOInterpretationSaved, this);
        }
        public bool IsNotesEnabled
		{
			get => isNotesEnabled;
			set => ChangeProperty(ref isNotesEnabled, value, nameof(IsNotesEnabled));
		}
		public string AlertePC20
        {
			get => _alertePC20;
			set => ChangeProperty(ref _alertePC20, value, nameof(AlertePC20));
		}

        /// <summary>
        /// Calls the base handler first. Then, for the two saved events only, it re-reads
        /// properties and forces notes on even if the session had no undeleted trials, and raises a
        /// change for Interpretation.
        /// </summary>
        public override void OnEventChanged(DesertEvent appEvent, object parameter)
		{
			base.OnEventChanged(appEvent, parameter);
			if (appEvent == DesertEvent.ReportSaved || appEvent == DesertEvent.SOInterpretationSaved)
			{
				InitializeProperties();
				IsNotesEnabled = true;
				NotifyPropertyChanged(nameof(Interpretation));
			}
		}

	}
}
