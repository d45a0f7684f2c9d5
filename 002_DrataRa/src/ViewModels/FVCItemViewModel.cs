using System.Globalization;
using System.Windows.Media;
using BradeRio;

namespace DrataRa.ViewModels
{
    /// <summary>One FVC trial of the patient's history, as a column of the history lists and a curve of its chart.</summary>
    public class FVCItemViewModel : DesertViewModel<TrialSpiro>
    {
        private bool _isSelected;
        private bool _toCompare;

        public FVCItemViewModel(TrialSpiro trial, bool isBest) : base(trial)
        {
            Id = trial.Id;
            IsBest = isBest;
        }

        public bool IsBest { get; }

        /// <summary>A column computed from the trials (not a trial of its own): it has no curve.</summary>
        public bool TrialCalculated { get; set; }

        public Color LineBackground { get; set; } = Colors.Gray;

        public string PhaseText => Model.PrePostTrial.ToString();
        public string DateText => Model.DateAndTime.ToString("d", CultureInfo.CurrentCulture);
        public string TimeText => Model.DateAndTime.ToString("t", CultureInfo.CurrentCulture);
        public string Name => $"{DateText} {TimeText} {PhaseText}";

        public bool IsSelected
        {
            get => _isSelected;
            set => ChangeProperty(ref _isSelected, value);
        }

        public bool ToCompare
        {
            get => _toCompare;
            set => ChangeProperty(ref _toCompare, value);
        }
    }
}
