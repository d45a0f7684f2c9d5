/*
 * Backs the archive screen. It exposes flags for showing test and worklist buttons and reads the
 * interoperability options from the injected app configuration. It also stores the
 * show-all-patients choice as a user setting. The constructor subscribes to four selection events,
 * and OnEventChanged turns them into property notifications or toggle state. Test-list selection
 * enables the all-patients toggle, and worklist assignment or test selection disables it.
 */
using System.Threading.Tasks;
using DrataRa.Helpers.Services;
using DrataRa.Enums;
using DrataRa.Interfaces.Models;
using DrataRa.Services;

namespace DrataRa.ViewModels;

public class ArchiveViewModel : DesertViewModel
{
    private readonly IAppConfiguration _appConfiguration;

    public TestMenuViewModel TestMenuViewModel { get; } = new(false);

    public ArchiveViewModel(IAppConfiguration appConfiguration)
    {
        _appConfiguration = appConfiguration;

        AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.PatientListSelectionChanged, this);
        AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.TestListSelectionChanged, this);
        AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.WorklistAssignmentSelectionChanged, this);
        AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.TestSelectionChanged, this);
    }

    #region "Properties"

    /// <summary>
    /// This value is computed and has no backing field, so views re-read it only when
    /// OnEventChanged sends the explicit notification for PatientListSelectionChanged.
    /// </summary>
    public bool IsTestButtonsVisible => SelectedPatientUtility.CurrentSelectedPatient != null || SelectedPatientUtility.IsMultiSelection;
    private bool _isWorklistButtonsVisible;

    public bool IsWorklistButtonsVisible
    {
        get => _isWorklistButtonsVisible;
        set => ChangeProperty(ref _isWorklistButtonsVisible, value);
    }
    
    /// <summary>
    /// True whenever any interoperability standard is configured, whichever standard it is.
    /// </summary>
    public bool IsSlaveMode => _appConfiguration.InteroperabilityStandard.HasValue;

    public bool CanSendResultsViaInteroperability => _appConfiguration.CanSendResultsViaInteroperability;

    /// <summary>
    /// Null means the setting has not been read yet; the getter loads it on first access and caches
    /// it here.
    /// </summary>
    private bool? isAllPatientChecked;

    public bool IsAllPatientChecked
    {
        get => isAllPatientChecked ?? (isAllPatientChecked = UserService.Instance.GetBooleanSetting(
            SyviVia.Enums.SettingKey.ShowAllPatientsInPatientList, false)).Value;
        // The filter-changed event is raised with true before the change and with false after the
        // delayed patient reload, so it brackets the update; the value is stored and persisted
        // before UpdatePatientList runs.
        set
        {
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.PatientListManualPatientFilterChanged, true);
            ChangeProperty(ref isAllPatientChecked, value);
            SettingService.UpdateSetting(SyviVia.Enums.SettingKey.ShowAllPatientsInPatientList, false, value);
            UpdatePatientList(value);
        }
    }
    
    private bool _isAllPatientToggleEnabled = true;

    public bool IsAllPatientToggleEnabled
    {
        get => _isAllPatientToggleEnabled;
        set => ChangeProperty(ref _isAllPatientToggleEnabled, value);
    }
    
    /// <summary>
    /// The setter does not await this method, so the two notifications arrive after the setter has
    /// already returned.
    /// </summary>
    private async void UpdatePatientList(bool isShowAllPatient)
    {
        //Delay to show the spinner in the patient list
        await Task.Delay(100);
        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.PatientSelectionChanged, isShowAllPatient);
        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.PatientListManualPatientFilterChanged, false);
    }
    #endregion

    #region "IApplicationEventResponder"

    /// <summary>
    /// Handles the event changed.
    /// </summary>
    /// <param name="appEvent">The application event.</param>
    /// <param name="parameter">The parameter.</param>
    public override void OnEventChanged(DesertEvent appEvent, object parameter)
    {
        base.OnEventChanged(appEvent, parameter);
        // Events other than the four subscribed ones do nothing here beyond the base handling.
        switch (appEvent)
        {
            case DesertEvent.PatientListSelectionChanged:
                NotifyPropertyChanged("IsTestButtonsVisible");
                break;
            case DesertEvent.TestListSelectionChanged:
                IsAllPatientToggleEnabled = true;
                break;
            case DesertEvent.WorklistAssignmentSelectionChanged:
            case DesertEvent.TestSelectionChanged:
                IsAllPatientToggleEnabled = false;
                break;
        }
    }
    #endregion
}
