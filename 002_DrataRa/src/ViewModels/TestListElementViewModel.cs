/*
 * Represents one session row in the test list. At construction it copies display strings from the
 * session and folds its undeleted trials, in time order, into one pre/post code per spirometry
 * test type plus an oximetry subtype. Its commands raise events that the owning list handles for
 * selection, deletion and unselection. The reassignment command instead opens a patient-suggestion
 * popup for the qualifying selected sessions.
 */
using DrataRa.Enums;
using DrataRa.Helper.Utilities;
using DrataRa.Services;
using DrataRa.ViewModels.PatientList;
using DrataRa.Views;
using BradeRio;
using SymeTro.Utility;

namespace DrataRa.ViewModels;

public class TestListElementViewModel : DesertViewModel<Session>
{
    public event Action<int>? OnSessionSelected;
    public event Action? OnDeleteSessionRequest;
    public event Action<TestListElementViewModel?>? OnUnselectedItem;

    private bool _isSelected;
    private bool _isSORequested;

    public TestListElementViewModel(Session session) : base(session)
    {
        SessionType = session.SessionType;
        DateAndTime = session.DateAndTime.ToString("g");
        // A null code becomes an empty string. The names are trimmed and joined last name first.
        PatientCode = session.Patient.Code?.Trim() ?? string.Empty;
        PatientFullName = session.Patient.LastName.Trim() + " " + session.Patient.FirstName.Trim();

        // Time order matters because HandleTrialPrePost keeps the first Post or BRCH code it
        // meets.
        foreach (Trial trial in session.GetUndeletedTrials().OrderBy(t => t.DateAndTime))
        {
            HandleTrialCode(trial);
        }
    }

    /// <summary>
    /// Each of these properties builds a new command instance every time it is read.
    /// </summary>
    public SimpleCommand AssignToAnotherPatientCommand => new(AssignToAnotherPatient);
    public SimpleCommand DeleteCommand => new(DeleteSession);
    public RelayCommand UnselectItemCommand => new(UnselectItem);
    public RelayCommand OpenTrialCommand => new(OpenTrial);

    public SessionType SessionType { get; set; }
    public string DateAndTime { get; set; }
    public string PatientCode { get; set; }
    public string PatientFullName { get; set; }
    public PrePostTrialCode? FvcCode { get; set; }
    public PrePostTrialCode? VcCode { get; set; }
    public PrePostTrialCode? MvvCode { get; set; }
    public TrialSubTypeCode OximetryCode { get; set; }
    public bool IsSelected
    {
        get => _isSelected;
        set => ChangeProperty(ref _isSelected, value);
    }

    public bool IsSORequested
    {
        get => _isSORequested;
        set => ChangeProperty(ref _isSORequested, value);
    }

    /// <summary>
    /// Non-spirometry trials overwrite OximetryCode, so the latest one in time order wins.
    /// </summary>
    private void HandleTrialCode(Trial trial)
    {
        if (trial is TrialSpiro trialSpiro)
        {
            switch (trial.TrialType)
            {
                case TrialTypeCode.FVC:
                    FvcCode = HandleTrialPrePost(trialSpiro, FvcCode);
                    break;
                case TrialTypeCode.VC:
                    VcCode = HandleTrialPrePost(trialSpiro, VcCode);
                    break;
                case TrialTypeCode.MVV:
                    MvvCode = HandleTrialPrePost(trialSpiro, MvvCode);
                    break;
            }
        }
        else
        {
            OximetryCode = trial.TrialSubType;
        }
    }

    /// <summary>
    /// Merges one trial into the code gathered so far. BRCH and Post are both sticky, so whichever
    /// appears first is kept, and Pre results only when neither has appeared. For example, Pre,
    /// BRCH, Post gives BRCH, while Pre, Post, BRCH gives Post.
    /// </summary>
    private static PrePostTrialCode HandleTrialPrePost(TrialSpiro trialSpiro, PrePostTrialCode? currentPrePostCode)
    {
        if (currentPrePostCode == PrePostTrialCode.BRCH)
        {
            return PrePostTrialCode.BRCH;
        }

        if (trialSpiro.PrePostTrial == PrePostTrialCode.Post || currentPrePostCode == PrePostTrialCode.Post)
        {
            return PrePostTrialCode.Post;
        }

        if (trialSpiro.PrePostTrial == PrePostTrialCode.BRCH || currentPrePostCode == PrePostTrialCode.BRCH)
        {
            return PrePostTrialCode.BRCH;
        }

        return PrePostTrialCode.Pre;
    }

    /// <summary>
    /// Stores this session as the shared current selection, then loads the details screen for the
    /// trial type passed as the command parameter. Finally it reports the session id to listeners.
    /// </summary>
    private void OpenTrial(object obj)
    {
        SelectedPatientUtility.CurrentSelectedSession = Model;
        SessionLoadUtility.LoadSessionDetailsScreen(Model, (TrialTypeCode)obj!);
        OnSessionSelected?.Invoke(Model.Id);
    }

    /// <summary>
    /// Acts on the whole list's selection, not just this row, read from the test list control's
    /// data context. It collects only sessions whose patient is a fake patient, or whose first name
    /// starts with "*" and whose upper-cased last name starts with OXYTEST or SPIROTEST. If none
    /// qualify, including when the data context is absent, an error message is shown instead of the
    /// popup.
    /// </summary>
    private void AssignToAnotherPatient()
    {
        var dataContext = TestListUserControl.Instance.DataContext as TestListViewModel;

        // An empty selection returns silently, with no message.
        if (dataContext is not null && dataContext.SelectedTests?.Count == 0)
        {
            return;
        }

        List<int> selectedSessionsIds = [];

        dataContext?.SelectedTests?
            .Where(t => t.Model.Patient.IsFakePatient
                        || (t.Model.Patient.FirstName.StartsWith("*") && t.Model.Patient.LastName.ToUpper().StartsWith("OXYTEST"))
                        || (t.Model.Patient.FirstName.StartsWith("*") && t.Model.Patient.LastName.ToUpper().StartsWith("SPIROTEST")))
            .ForEach(t => selectedSessionsIds.Add(t.Model.Id));

        if (selectedSessionsIds.Count > 0)
        {
            var viewModel = new SessionPatientsSuggestedViewModel
            {
                SessionsIds = selectedSessionsIds
            };
            PopupUtility.ShowNewPopup(new PatientsSuggestedPopup { DataContext = viewModel }, PopupType.PATIENTS_SUGGESTED_POPUP);
        }
        else
        {
            ValneviaMessageBox.Instance.ShowErrorMessage(UserMessage.TEST_WAS_DELETED);
        }
    }

    private void DeleteSession()
    {
        OnDeleteSessionRequest?.Invoke();
    }

    /// <summary>
    /// Passes the command parameter on as a list element, or null when it is some other type.
    /// </summary>
    private void UnselectItem(object obj)
    {
        OnUnselectedItem?.Invoke(obj as TestListElementViewModel);
    }
}
