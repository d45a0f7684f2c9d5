using System;
using DrataRa.Enums;
using DrataRa.Models;
using DrataRa.Services;
using BradeRio;
using BradeRio.Properties;

namespace DrataRa.ViewModels.PatientList
{
    /// <summary>
    /// The view model for the FiltersViewModel class.
    /// </summary>
    public class FiltersViewModel : DesertViewModel
    {
        #region Private Fields

        private bool _isRemainSelected;

        private bool _wasInitialized;

        private bool _isConfirmEnabled;

        private DateFilterType _dateFilter;

        private DateTime? _fromDate;

        private DateTime? _toDate;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FiltersViewModel"/> class.
        /// </summary>
        public FiltersViewModel(FiltersConfiguration startConfig)
        {
            if (startConfig != null)
            {
                this.DateFilter = startConfig.DateFilter;

                this.FromDate = startConfig.FromDate;

                this.ToDate = startConfig.ToDate;

                this.IsFvcPost = startConfig.IsFvcPost;
                this.IsFvcBronchoChallenge = startConfig.IsFvcBronchoChallenge;
                this.IsFvcPre = startConfig.IsFvcPre;
                this.IsSvcPost = startConfig.IsSvcPost;
                this.IsSvcPre = startConfig.IsSvcPre;
                this.IsMvv = startConfig.IsMvv;
                this.IsOxi = startConfig.IsOxi;

                _isRemainSelected = true;

                _wasInitialized = true;

                this.InitializeSelectionProperties();
            }

            this.IsConfirmed = false;
        }

        #endregion Public Constructors

        #region Public Properties

        public string FvcPreButtonLabel
        {
            get => FormatButtonLabel(ParameterCode.FVC, true);
        }

        public string FvcPostButtonLabel
        {
            get => FormatButtonLabel(ParameterCode.FVC, false);
        }

        public string FvcBCButtonLabel
        {
            get => resParameters.BC;
        }

        public string SvcPreButtonLabel
        {
            get => $"{resParameters.SVC} PRE";
        }

        public string SvcPostButtonLabel
        {
            get => $"{resParameters.SVC} POST";
        }

        /// <summary>
        /// Gets or sets a value indicating whether the popup was confirmed.
        /// </summary>
        public bool IsConfirmed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to select the FVC PRE test.
        /// </summary>
        public bool? IsFvcPre { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to select the FVC POST test.
        /// </summary>
        public bool? IsFvcPost { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to select the FVC BC test.
        /// </summary>
        public bool? IsFvcBronchoChallenge { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to select the SVC PRE test.
        /// </summary>
        public bool? IsSvcPre { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to select the SVC POST test.
        /// </summary>
        public bool? IsSvcPost { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to select the MVV test.
        /// </summary>
        public bool? IsMvv { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to select the OXI test.
        /// </summary>
        public bool? IsOxi { get; set; }

        public bool IsFvcTestSelected { get; set; }
        public bool IsFvcPostTestSelected { get; set; }
        public bool IsFvcBCTestSelected { get; set; }
        public bool IsSvcTestSelected { get; set; }
        public bool IsSvcPostTestSelected { get; set; }
        public bool IsMvvTestSelected { get; set; }
        public bool IsOxiTestSelected { get; set; }

        /// <summary>
        /// Gets a value indicating whether to enable the confirmation of the popup.
        /// </summary>
        public bool IsConfirmEnabled
        {
            get
            {
                return _isConfirmEnabled;
            }
            set
            {
                ChangeProperty(ref _isConfirmEnabled, value, nameof(IsConfirmEnabled));
            }
        }

        /// <summary>
        /// Gets a value indicating whether to enable the removal of the filters.
        /// </summary>
        public bool IsRemoveFiltersEnabled { get => this.IsSomethingSelected(); }

        /// <summary>
        /// Gets or sets the selected date filter.
        /// </summary>
        public DateFilterType DateFilter
        {
            get
            {
                return _dateFilter;
            }
            set
            {
                ChangeProperty(ref _dateFilter, value, nameof(DateFilter));
                NotifyPropertyChanged(nameof(IsFromCalendarEnabled));
                NotifyPropertyChanged(nameof(IsToCalendarEnabled));
                NotifyPropertyChanged(nameof(TextOpacity));
                NotifyPropertyChanged(nameof(IsRemoveFiltersEnabled));
                NotifyPropertyChanged(nameof(IsCalendarReadOnly));
            }
        }

        /// <summary>
        /// Gets a value indicating whether to enable or disable the "From" calendar.
        /// </summary>
        public bool IsFromCalendarEnabled { get => this.DateFilter != DateFilterType.None && this.DateFilter != DateFilterType.LastDay; }

        /// <summary>
        /// Gets a value indicating whether to enable or disable the "To" calendar.
        /// </summary>
        public bool IsToCalendarEnabled { get => this.DateFilter != DateFilterType.None && this.DateFilter != DateFilterType.LastDay && this.DateFilter != DateFilterType.SelectDate; }

        /// <summary>
        /// Gets the opacity of the views related to the "From" and "To" calendars (0.4 if disabled).
        /// </summary>
        public double TextOpacity
        {
            get => this.DateFilter == DateFilterType.None || this.DateFilter == DateFilterType.SelectDate ? 0.4 : 1;
        }
        public bool IsCalendarReadOnly { get => this.DateFilter != DateFilterType.SelectDate && this.DateFilter != DateFilterType.SelectPeriod; }

        /// <summary>
        /// Gets or sets the start date selected on the "From" calendar.
        /// </summary>
        public DateTime? FromDate { get => this._fromDate; set { this._fromDate = value; this.NotifyPropertyChanged(nameof(this.FromDisplayedDate)); this.NotifyPropertyChanged(nameof(this.FromDateText)); this.NotifyPropertyChanged(nameof(this.IsRemoveFiltersEnabled)); } }

        /// <summary>
        /// Gets or sets the end date selected on the "To" calendar.
        /// </summary>
        public DateTime? ToDate { get => this._toDate; set { this._toDate = value; this.NotifyPropertyChanged(nameof(this.ToDisplayedDate)); this.NotifyPropertyChanged(nameof(this.ToDateText)); this.NotifyPropertyChanged(nameof(this.IsRemoveFiltersEnabled)); } }

        /// <summary>
        /// Gets start date in the "From" calendar formatted as a short date string.
        /// </summary>
        public string FromDateText { get => this.FromDate == null || this.DateFilter == DateFilterType.SelectDate ? "" : (this.DateFilter == DateFilterType.LastWeek ? this.FromDate.Value.AddDays(1) : this.FromDate.Value).ToShortDateString(); }

        /// <summary>
        /// Gets end date in the "To" calendar formatted as a short date string.
        /// </summary>
        public string ToDateText { get => this.ToDate == null || this.DateFilter == DateFilterType.SelectDate ? "" : this.ToDate.Value.ToShortDateString(); }

        /// <summary>
        /// Gets the date to display in the "From" calendar.
        /// </summary>
        public DateTime? FromDisplayedDate { get => this.FromDate != null && this.DateFilter != DateFilterType.LastDay ? this.FromDate.Value : DateTime.Now; }

        /// <summary>
        /// Gets the date to display in the "To" calendar.
        /// </summary>
        public DateTime? ToDisplayedDate { get => this.ToDate != null && this.DateFilter != DateFilterType.LastDay ? this.ToDate.Value : DateTime.Now; }

        #endregion Public Properties

        #region Public Commands

        public SimpleCommand ConfirmCommand { get => new SimpleCommand(this.Confirm); }

        public SimpleCommand CancelCommand { get => new SimpleCommand(this.ClosePopup); }

        public SimpleCommand RemoveFiltersCommand { get => new SimpleCommand(this.RemoveFilters); }

        public RelayCommand DateFilterCommand
        {
            get => new RelayCommand(ApplyDateFilter);
        }

        public RelayCommand TestFilterCommand { get => new RelayCommand(ApplyTestFilter); }

        #endregion Public Commands

        private void ApplyTestFilter(object obj = null)
        {
            if (obj == null)
            {
                this.IsFvcPre = false;
                this.IsFvcPost = false;
                this.IsSvcPre = false;
                this.IsSvcPost = false;
                this.IsFvcBronchoChallenge = false;
                this.IsMvv = false;
                this.IsOxi = false;
            }
            else
            {
                switch ((TestFilterType)obj)
                {
                    case TestFilterType.FvcPre:
                        this.IsFvcPre = this.IsFvcPre == null ? true : this.IsFvcPre == null ? null : !this.IsFvcPre.Value;
                        break;

                    case TestFilterType.FvcPost:
                        this.IsFvcPost = this.IsFvcPost == null ? true : this.IsFvcPost == null ? null : !this.IsFvcPost.Value;
                        break;

                    case TestFilterType.FvcBronchoChallenge:
                        this.IsFvcBronchoChallenge = this.IsFvcBronchoChallenge == null ? true : this.IsFvcBronchoChallenge == null ? null : !this.IsFvcBronchoChallenge.Value;
                        break;

                    case TestFilterType.SvcPre:
                        this.IsSvcPre = this.IsSvcPre == null ? true : this.IsSvcPre == null ? null : !this.IsSvcPre.Value;
                        break;

                    case TestFilterType.SvcPost:
                        this.IsSvcPost = this.IsSvcPost == null ? true : this.IsSvcPost == null ? null : !this.IsSvcPost.Value;
                        break;

                    case TestFilterType.MVV:
                        this.IsMvv = this.IsMvv == null ? true : this.IsMvv == null ? null : !this.IsMvv.Value;
                        break;

                    case TestFilterType.OXI:
                        this.IsOxi = this.IsOxi == null ? true : this.IsOxi == null ? null : !this.IsOxi.Value;
                        break;

                    default:
                        break;
                }
            }

            this.InitializeSelectionProperties();

            this.IsConfirmEnabled = _wasInitialized || this.IsSomethingSelected();

            this.NotifyTestFilterChanges();
        }

        private void InitializeSelectionProperties()
        {
            IsFvcTestSelected = IsFvcPre.GetValueOrDefault();
            IsFvcPostTestSelected = IsFvcPost.GetValueOrDefault();
            IsSvcTestSelected = IsSvcPre.GetValueOrDefault();
            IsSvcPostTestSelected = IsSvcPost.GetValueOrDefault();
            IsMvvTestSelected = IsMvv.GetValueOrDefault();
            IsOxiTestSelected = IsOxi.GetValueOrDefault();
            IsFvcBCTestSelected = IsFvcBronchoChallenge.GetValueOrDefault();
        }

        private void ApplyDateFilter(object obj)
        {
            var filter = (DateFilterType)obj;

            this.DateFilter = this.DateFilter == filter ? DateFilterType.None : filter;

            this.ToDate = this.FromDate = null;

            if (this.DateFilter == DateFilterType.SelectPeriod)
            {
                this.IsConfirmEnabled = false;
            }

            if (this.DateFilter != DateFilterType.None && this.DateFilter != DateFilterType.SelectPeriod)
            {
                this.IsConfirmEnabled = true;

                var now = DateTime.Now;

                this.ToDate = this.DateFilter == DateFilterType.SelectDate ? DateTime.Today.AddDays(1) : now;

                this.FromDate = this.DateFilter switch {
                    DateFilterType.LastDay => now.AddDays(-1),
                    DateFilterType.LastWeek => now.AddDays(-7),
                    DateFilterType.LastMonth => now.AddMonths(-1),
                    DateFilterType.SelectDate => DateTime.Today,
                    _ => (DateTime?)null,
                };

                return;
            }

            if (this.DateFilter == DateFilterType.None)
            {
                this.IsConfirmEnabled = _wasInitialized || this.IsSomethingSelected();
            }
        }

        private void Confirm()
        {
            FiltersConfiguration filtersConfiguration = null;

            if (this.IsSomethingSelected())
            {
                filtersConfiguration = this.ToFiltersConfiguration();
            }

            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.FilterApplied, filtersConfiguration);

            _isRemainSelected = filtersConfiguration != null;

            this.ClosePopup();

            this.IsConfirmed = true;
        }

        private void RemoveFilters()
        {
            this.ApplyTestFilter(null);

            this.ApplyDateFilter(DateFilterType.None);
        }

        public void ClosePopup() => PopupUtility.ClosePopup(false);

        private void NotifyTestFilterChanges()
        {
            this.NotifyPropertyChanged(nameof(IsFvcTestSelected));
            this.NotifyPropertyChanged(nameof(IsFvcPostTestSelected));
            this.NotifyPropertyChanged(nameof(IsFvcBCTestSelected));
            this.NotifyPropertyChanged(nameof(IsSvcTestSelected));
            this.NotifyPropertyChanged(nameof(IsSvcPostTestSelected));
            this.NotifyPropertyChanged(nameof(IsMvvTestSelected));
            this.NotifyPropertyChanged(nameof(IsOxiTestSelected));
            this.NotifyPropertyChanged(nameof(IsConfirmEnabled));
            this.NotifyPropertyChanged(nameof(IsRemoveFiltersEnabled));
        }

        private bool IsSomethingSelected()
        {
            return this.DateFilter != DateFilterType.None && this.FromDate != null && this.ToDate != null || IsFvcTestSelected || IsFvcPostTestSelected || IsFvcBCTestSelected || IsSvcTestSelected || IsSvcPostTestSelected || IsMvvTestSelected || IsOxiTestSelected;
        }

        public FiltersConfiguration ToFiltersConfiguration()
        {
            return new FiltersConfiguration {
                FromDate = this.FromDate,
                ToDate = this.ToDate,
                DateFilter = this.DateFilter,
                IsFvcPost = this.IsFvcPostTestSelected,
                IsFvcPre = this.IsFvcTestSelected,
                IsSvcPost = this.IsSvcPostTestSelected,
                IsSvcPre = this.IsSvcTestSelected,
                IsMvv = this.IsMvvTestSelected,
                IsOxi = this.IsOxiTestSelected,
                IsFvcBronchoChallenge = this.IsFvcBCTestSelected,
            };
        }

        private string FormatButtonLabel(ParameterCode parameterCode, bool isPre)
        {
            return $"{parameterCode.ToCustomString()} {(isPre ? "PRE" : "POST")}";
        }
    }
}
