using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using BradeRio;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Services;

namespace DrataRa.ViewModels
{
    /// <summary>
    /// The FVC history of the selected patient: every enabled FVC trial of its sessions (newest first), the trials the
    /// user picks for the chart (each with its own curve color) and the one to compare.
    /// </summary>
    public class FVCHistoryViewModel : DesertViewModel
    {
        private static readonly Color[] CurveColors =
        {
            Colors.Gray, Colors.Blue, Colors.Red, Colors.Green, Colors.Orange, Colors.Purple, Colors.Brown, Colors.Teal
        };

        private readonly ISpirometryUnitOfWork _spirometryUnitOfWork;
        private bool _isLoading;

        public FVCHistoryViewModel(ISpirometryUnitOfWork spirometryUnitOfWork)
        {
            _spirometryUnitOfWork = spirometryUnitOfWork;
        }

        public event Action<FVCItemViewModel> OnSelectBest;

        public ObservableCollection<FVCItemViewModel> AllTrials { get; } = new();

        public ObservableCollection<FVCItemViewModel> SelectedTrials { get; } = new();

        public bool IsLoading
        {
            get => _isLoading;
            set => ChangeProperty(ref _isLoading, value);
        }

        public override void OnViewLoaded()
        {
            base.OnViewLoaded();
            var patient = SelectedPatientUtility.CurrentSelectedPatient;
            if (patient != null)
                Load(_spirometryUnitOfWork.GetSpiroSessionsByPatientId(patient.Id));
        }

        /// <summary>Lists the FVC trials of the sessions and selects the best trial of the newest session.</summary>
        internal void Load(IEnumerable<SessionSpiro> sessions)
        {
            IsLoading = true;
            AllTrials.Clear();
            SelectedTrials.Clear();
            FVCItemViewModel newestBest = null;

            foreach (var session in sessions.OrderByDescending(s => s.DateAndTime))
            {
                var best = session.GetBestTrial(TrialTypeCode.FVC);
                foreach (var trial in session.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC).OrderByDescending(t => t.DateAndTime))
                {
                    var item = new FVCItemViewModel(trial, best?.Id == trial.Id);
                    AllTrials.Add(item);
                    if (item.IsBest && newestBest == null)
                        newestBest = item;
                }
            }

            IsLoading = false;
            if (newestBest != null)
                OnSelectBest?.Invoke(newestBest);
        }

        public void SelectItem(FVCItemViewModel item)
        {
            if (item == null || SelectedTrials.Contains(item))
                return;

            item.IsSelected = true;
            item.LineBackground = CurveColors[SelectedTrials.Count % CurveColors.Length];
            SelectedTrials.Add(item);
        }

        public void DeselectItem(FVCItemViewModel item)
        {
            if (item == null || !SelectedTrials.Remove(item))
                return;

            item.IsSelected = false;
            item.ToCompare = false;
        }

        /// <summary>Only one selected trial at a time is drawn thicker for comparison.</summary>
        public void CheckItemForComparison(FVCItemViewModel item)
        {
            foreach (var other in SelectedTrials.Where(t => t != item))
                other.ToCompare = false;
        }
    }
}
