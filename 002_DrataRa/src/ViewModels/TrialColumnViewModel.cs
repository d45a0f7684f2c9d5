/*
 * Represents one trial's column in a spirometry parameters table: its identity, pre/post group,
 * enabled, selected and best state, acceptability data, and the flags that show checkbox, star,
 * clock and warning icons. User actions arrive either as RelayCommands or as broadcast events
 * carrying a trial id, and both routes reach the same four private handlers. The handlers persist
 * changes through the shared spirometry unit of work. They then ask the table helper for the
 * current TrialType to reload and recompute the best trial, and notify other views through
 * AppEventsNotificationCenter. Disabling is refused when the group has one enabled trial left, and
 * deleting a group's last trial can also soft-delete the session.
 */
using BradeRio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DrataRa.Enums;
using DrataRa.Helpers.Result;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Models.Result;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.UnitsOfWork;
using DrataRa.Views;

namespace DrataRa.ViewModels
{
    public class TrialColumnViewModel : DesertViewModel
    {
        #region Constructors

        /// <summary>
        /// Subscribes to the four events that OnEventChanged routes, and binds each command to the
        /// same handler that an event with this column's Id reaches.
        /// </summary>
        public TrialColumnViewModel() : base(DesertEvent.TRIAL_SELECTION_CHANGED, DesertEvent.BEST_CHANGED, DesertEvent.TRIAL_DELETED, DesertEvent.SHOW_RAW_DATA)
        {
            BestStarCommand = new RelayCommand(BestStarChanged);
            EnabledChangedCommand = new RelayCommand(EnabledChanged);
            DeleteCommand = new RelayCommand(DeleteTrial);
            GetRawDataCommand = new RelayCommand(GetRawData);
        }
        #endregion

        #region Properties

        #region Fields
        private bool _disabled;
        private bool _isSelected;
        private bool _isEmptyCheckboxVisible;
        private bool _isFullCheckboxVisible;
        private bool _isFullStarVisible;
        private bool _isEmptyStarVisible;
        private bool _isClockVisible;
        private bool _isAcceptableWarningVisible;
        #endregion

        /// <summary>
        /// Taken once from the shared instance when the column is created. Every persistence call
        /// in the handlers goes through it.
        /// </summary>
        public ISpirometryUnitOfWork SpirometryUnitOfWork { get; } = SpirometryUnitOfWorkInstanceManager.Instance;
        #endregion

        #region Overrides methods
        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);
            // Each of the four events carries a trial id as an int. Columns whose Id differs
            // return here, so a broadcast acts only on the matching column.
            if ((int)parameter != Id)
                return;
            switch (appEvent)
            {
                case DesertEvent.TRIAL_SELECTION_CHANGED:
                    // Passing Disabled as the parameter makes EnabledChanged toggle. A disabled
                    // column (Disabled true) gets enabled = true and becomes enabled, and an
                    // enabled one becomes disabled.
                    EnabledChanged(Disabled);
                    break;
                case DesertEvent.BEST_CHANGED:
                    BestStarChanged(null);
                    break;
                case DesertEvent.TRIAL_DELETED:
                    DeleteTrial(null);
                    break;
                case DesertEvent.SHOW_RAW_DATA:
                    GetRawData(null);
                    break;
            }
        }
        #endregion

        #region Generic public properties

        /// <summary>
        /// Labels the action that flips the current state: an enabled column offers Disable, and a
        /// disabled one offers Enable.
        /// </summary>
        public string EnableDisableHeader => (!Disabled) ? AppResources.Disable : AppResources.Enable;

        public int Id { get; set; }

        public int SessionId { get; set; }

        public bool IsPost { get; set; }

        public bool IsBronchoChall { get; set; }

        public PrePostTrialCode PrePostTrial { get; set; }

        public int BestOrder { get; set; }

        public bool Disabled
        {
            get => _disabled;
            set
            {
                _disabled = value;
                NotifyPropertyChanged(nameof(Disabled));
            }
        }

        internal void SetAcceptabilityVisibility()
        {
            // Show_Trial_Acceptability defaults to false. Exactly one of the clock and the
            // acceptability warning ends up visible: the warning when the setting is on, the clock
            // otherwise.
            var isVisiblityAsWarning = UserService.Instance.GetBooleanSetting(SyviVia.Enums.SettingKey.Show_Trial_Acceptability, false);
            if (isVisiblityAsWarning)
            {
                IsClockVisible = false;
                IsAcceptableWarningVisible = true;
            }
            else
            {
                IsClockVisible = true;
                IsAcceptableWarningVisible = false;
            }
        }

        public bool IsAcceptable { get; set; }

        public bool Deleted { get; set; }


        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                // Selecting shows the empty star only if the full best star is not already shown.
                // The full checkbox appears only for enabled trials, and its setter makes the
                // empty checkbox the opposite.
                if (_isSelected)
                {
                    if (!IsFullStarVisible)
                    {
                        IsEmptyStarVisible = true;
                    }
                    IsFullCheckboxVisible = !Disabled;
                }
                else
                {
                    IsEmptyStarVisible = false;
                    // Order matters here. Setting IsFullCheckboxVisible to false turns
                    // IsEmptyCheckboxVisible back on, so the next line must come after it to hide
                    // both checkboxes. The full star is left as it is.
                    IsFullCheckboxVisible = false;
                    IsEmptyCheckboxVisible = false;
                }
                NotifyPropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsLast { get; set; }

        public bool IsEmptyCheckboxVisible
        {
            get => _isEmptyCheckboxVisible;
            set
            {
                _isEmptyCheckboxVisible = value;
                NotifyPropertyChanged(nameof(IsEmptyCheckboxVisible));
            }
        }
        public bool IsFullCheckboxVisible
        {
            get => _isFullCheckboxVisible;
            set
            {
                _isFullCheckboxVisible = value;
                // Keeps the two checkbox icons opposite to each other. Hiding both needs
                // IsEmptyCheckboxVisible cleared afterwards, as the IsSelected setter does.
                IsEmptyCheckboxVisible = !value;
                NotifyPropertyChanged(nameof(IsFullCheckboxVisible));
            }
        }

        public bool IsFullStarVisible
        {
            get => _isFullStarVisible;
            set
            {
                _isFullStarVisible = value;
                NotifyPropertyChanged(nameof(IsFullStarVisible));
            }
        }
        public bool IsEmptyStarVisible
        {
            get => _isEmptyStarVisible;
            set
            {
                _isEmptyStarVisible = value;
                NotifyPropertyChanged(nameof(IsEmptyStarVisible));
            }
        }


        public bool IsClockVisible
        {
            get => _isClockVisible;
            set
            {
                _isClockVisible = value;
                NotifyPropertyChanged(nameof(IsClockVisible));
            }
        }


        public bool IsAcceptableWarningVisible
        {
            get => _isAcceptableWarningVisible;
            set
            {
                _isAcceptableWarningVisible = value;
                NotifyPropertyChanged(nameof(IsAcceptableWarningVisible));
            }
        }

        public AtsStandard? DeviceAtsStandard { get; set; }

        public AcceptabilityStatus? TrialAcceptability { get; set; }

        public AcceptabilityStatus? FvcAcceptability { get; set; }

        public AcceptabilityStatus? Fev1Acceptability { get; set; }

        public QualityMessage[] QualityMessages { get; set; }

        public QualityInstruction[] QualityInstructions{ get; set; }

        public ParametersTableViewModel TableViewModel { get; set; }

        public System.DateTime DateAndTime { get; set; }

        public List<ParameterModel> Parameters { get; set; }

        public TrialTypeCode TrialType { get; set; }

        public QualityMessage QualityMessage { get; set; }

        #endregion

        #region Private members
        public string AcceptabilityTooltip { get; set; }
        /// <summary>
        /// Looked up on every access by TrialType. TrialType must therefore be set before any
        /// handler runs, and changing it switches which table helper is reloaded.
        /// </summary>
        private SpirometryTableHelper TableHelper => SpirometryTableHelper.GetInstance(TrialType);
        #endregion

        #region Commands

        public RelayCommand BestStarCommand { get; }

        public RelayCommand EnabledChangedCommand { get; }

        public RelayCommand DeleteCommand { get; }

        public RelayCommand GetRawDataCommand { get; }

        #endregion

        #region Command Methods

        private async void BestStarChanged(object parameter)
        {
            // Reloads the session and recomputes the best trial with this column passed in. The
            // column is marked enabled only after that await completes.
            await TableHelper.ReloadAndCalculateBest(SessionId, this, false, true);
            Disabled = false;
        }

        private async void EnabledChanged(object parameter)
        {
            // A bool parameter is the requested enabled state. A null parameter from the command
            // falls back to Disabled, which turns the call into a toggle.
            var enabled = parameter != null ? (bool)parameter : Disabled;
            // Disabling is refused when the table shows exactly one enabled trial in this pre/post
            // group, so at least one stays enabled.
            if (!enabled && TableViewModel.TrialModels.Where(t => !t.Disabled && t.PrePostTrial == PrePostTrial).Count() == 1)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(UserMessage.AT_LEAST_2_TRIALS_NEEDED);
                return;
            }
            // The UI state changes before the database update so the checkbox reacts at once. Both
            // flags are reverted below if UpdateTrial reports failure.
            Disabled = !enabled;
            IsFullCheckboxVisible = enabled;

            var updateSuccessful = await SpirometryUnitOfWork.UpdateTrial(this);
            if (updateSuccessful)
            {
                await TableHelper.ReloadAndCalculateBest(SessionId, null, false, true);
            }
            else
            {
                Disabled = enabled;
                IsFullCheckboxVisible = !enabled;
            }
            // Sent whether the update succeeded or was rolled back.
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.INTERPRETATION_TRIAL_SELECTION_CHANGED, null);
        }

        private void DeleteTrial(object obj)
        {
            // Enabled trials of the Post group in this table. They are used to stop deleting the
            // only enabled post trial while the table is in post mode.
            var firstPrePostTrial = TableViewModel.TrialModels.Where(t => !t.Disabled && t.PrePostTrial == PrePostTrialCode.Post);
            if (TableViewModel.IsPost && firstPrePostTrial.Count() == 1 && firstPrePostTrial.Contains(this))
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(UserMessage.DELETE_FIRST_PRE_POST);
                return;
            }
            // This is the only trial of its group, counting disabled ones. Deleting it may also
            // remove the session, so a different confirmation question is asked.
            if (TableViewModel.TrialModels.Where(t => t.PrePostTrial == PrePostTrial).Count() == 1)
            {
                var message = UserQuestions.ResourceManager.GetString(UserQuestion.Q4_DELETE_LAST_TRIAL.ToString());
                if (ValneviaMessageBox.Instance.AskForConfirmationDialog(message))
                {
                    // The deletion is queued on the UI dispatcher and runs after DeleteTrial has
                    // returned, so nothing has changed yet when this method ends.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(async () =>
                    {
                        var result = await SpirometryUnitOfWork.SoftDelete<TrialSpiro>(Id);
                        if (!result.IsSuccessful)
                            return;
                        // Only VC tables are reloaded at this point, and the last
                        // ReloadAndCalculateBest flag is false here instead of true as in the
                        // other handlers.
                        if (TrialType == TrialTypeCode.VC)
                        {
                            await TableHelper.ReloadAndCalculateBest(SessionId, null, false, false);
                        }
                        var session = await SpirometryUnitOfWork.GetById<SessionSpiro>(SessionId);
                        // When no enabled, undeleted trial is left, the whole session is
                        // soft-deleted and SESSION_DATA_COMPLETED carries true on success.
                        // Otherwise it carries false.
                        if (!session.GetEnabledAndUndeletedTrials().Any())
                        {
                            result = await SpirometryUnitOfWork.SoftDelete<SessionSpiro>(SessionId);
                            if (result.IsSuccessful)
                                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SESSION_DATA_COMPLETED, true);
                        }
                        else
                            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SESSION_DATA_COMPLETED, false);
                        // result holds the session deletion when the session was removed, and the
                        // trial deletion otherwise, so these notifications follow whichever step
                        // ran last.
                        if (result.IsSuccessful)
                        {
                            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.TRIAL_CHANGED, null);
                            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.REPORT_SESSIONS_UPDATE, null);
                        }
                    });
                }
            }
            else
            {
                // First checks across every table's columns that exactly one trial of this group
                // is enabled. Only then does it look that trial up in this table's columns and
                // compare its Id, because && keeps Single from running unless the count is 1.
                if (SpirometryTableHelper.AllTrialColumnViewModels.Count(t => t.PrePostTrial == PrePostTrial && !t.Disabled) == 1
                    && TableHelper.TrialColumnViewModels.Single(t => t.PrePostTrial == PrePostTrial && !t.Disabled).Id == Id)
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(UserMessage.NEED_ONE_ENABLED_TRIAL);
                    return;
                }
                var message = UserQuestions.ResourceManager.GetString(UserQuestion.Q1_DELETE_TRIAL.ToString());
                if (ValneviaMessageBox.Instance.AskForConfirmationDialog(message))
                {
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(async () =>
                    {
                        // Deleted is set before the awaited soft delete and cleared again if the
                        // delete fails.
                        Deleted = true;
                        var result = await SpirometryUnitOfWork.SoftDelete<TrialSpiro>(Id);
                        if (result.IsSuccessful)
                        {
                            await TableHelper.ReloadAndCalculateBest(SessionId, null, false, true);
                            // Sends this trial's acceptability, post flag and session id to the
                            // report listeners.
                            var args = new TrialManipulationArgs(IsAcceptable, IsPost, SessionId);
                            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.REPORT_SESSIONS_UPDATE, args);
                        }
                        else
                            Deleted = false;
                    });
                }
            }
        }

        private async void GetRawData(object obj)
        {
            // Loads the stored trial and shows its QualityIndex three ways: decimal, binary in
            // groups of four bits, and bytes in hex.
            var trial = await SpirometryUnitOfWork.GetById<TrialSpiro>(Id);
            var qualityIndex = trial.QualityIndex;
            var result = string.Empty;
            // For example, QualityIndex 5 gives 0000000000000101, printed as 0000 0000 0000 0101.
            // The hex part lists the bytes from BitConverter in the machine's byte order.
            var bits = Convert.ToString(qualityIndex, 2).PadLeft(16, '0');
            for (int i = 0; i < bits.Length / 4; i++)
            {
                result += bits.Substring(i * 4, 4) + " ";
            }
            var rawDataString = $"Quality code: {qualityIndex} - {result} - ";
            rawDataString += string.Join(" ", BitConverter.GetBytes(qualityIndex).Select(b => $"0x{b:X2}")); ;
            ValneviaMessageBox.Instance.ShowModal(rawDataString);
        }
        #endregion
    }
}
