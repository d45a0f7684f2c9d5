/*
 * Drives a worklist screen: it loads worklists from a unit of work into WorklistItems, and
 * selecting one fills PatientsOrTestsSelected with that worklist's patients. One popup serves both
 * creating and renaming, and _currentWorklistOperation decides which path
 * ConfirmUpsertWorklistAsync takes when the popup is confirmed. Event-center notifications,
 * per-patient row callbacks and the manager menu each call a freshly resolved unit of work and
 * then reload either the worklist list or the patient list, so the screen is rebuilt from storage
 * after each change. The selected worklist's patients can also be exported to an .xlsx file
 * through ClosedXML or uploaded to a connected device over USB.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ClosedXML.Excel;
using SyviVia.Model;
using BradeRio;
using BradeRio.Extension;
using MidaVik;
using SymeTro.Models;
using SymeTro.Utility;
using System.Windows.Forms;
using DrataRa.Enums;
using DrataRa.Extensions;
using DrataRa.Helper;
using DrataRa.Helper.Utilities;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Interfaces.Views;
using DrataRa.Models;
using DrataRa.Services;
using DrataRa.ViewModels.PatientList;
using DrataRa.Views;
using DrataRa.Properties;
using SymeTro;

namespace DrataRa.ViewModels;

/// <summary>
/// Subscribes itself to four app events in its constructor, and those events arrive through
/// OnEventChanged.
/// </summary>
public class WorklistMainViewModel : DesertViewModel
{
    /// <summary>
    /// Records which action opened the upsert popup. CreateNewWorkListItem and EditNewWorkListItem
    /// set it, and it is read when the popup is confirmed.
    /// </summary>
    private enum WorklistOperationType
    {
        Create,
        Update
    }

    /// <summary>
    /// Column titles for the exported sheet. CreateExcelFileAsync writes them to row 1 in this
    /// order and styles A1:H1, so the eight entries must stay in step with the eight cells filled
    /// for each patient row.
    /// </summary>
    private static readonly string[] ExportPatientsExcelHeaders = new[]
    {
        AppResources4.Position,
        AppResources4.FirstName,
        AppResources4.LastName,
        AppResources4.BirthDate,
        AppResources.Gender,
        AppResources4.EthnicGroup,
        AppResources.Height,
        AppResources.Weight
    };

    private WorklistOperationType _currentWorklistOperation;

    /// <summary>
    /// Filter and sort arguments passed to the worklist query in LoadWorkLists. It starts ascending
    /// by name, and the ordering events and the search callback change it in place rather than
    /// replacing it.
    /// </summary>
    private readonly PatientSearchConfiguration _searchArguments = new()
    {
        IsAscendingOrder = true,
        OrderBy = PatientSearchConfiguration.OrderType.BY_NAME
    };

    /// <summary>
    /// Set around a search so StartWorklistSearch ignores a call that arrives while one is already
    /// running.
    /// </summary>
    private bool _isSearching;

    /// <summary>
    /// Starts true and is cleared for the length of an export, so the EXPORT_EXCEL menu action is
    /// dropped until that export finishes.
    /// </summary>
    private bool _notExportingPatients = true;

    private string _multiSelectionTitle;


    private ObservableCollection<WorklistItemViewModel> _worklistItems;
    private ObservableCollection<WorklistSelectedItem> _patientsOrTestsSelected;
    private bool _isUpsertPopupVisible;
    private string _worklistUpsertMessageText;
    private string _worklistUpsertNameValue;
    /// <summary>
    /// 1 means fully opaque. IsUpsertPopupVisible lowers it to 0.2 while the popup is shown.
    /// </summary>
    private double _backgroundOpacity = 1;
    private WorklistItemViewModel _selectedWorkListItem;
    private Action<string> _searchCallback;

    public WorklistMainViewModel()
    {
        AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.SUGGESTED_PATIENT_CLICK, this);
        AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ORDERING_BY_ASC, this);
        AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ORDERING_BY_DESC, this);
        AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.REFRESH_WORKLIST_PATIENTS, this);

        IsSendToVisible = true;
    }

    /// <summary>
    /// Read from the shared main view model on every access, so each check sees the current
    /// connection rather than a cached one.
    /// </summary>
    private static ValneviaDevice Device
    {
        get
        {
            return MainUserControlViewModel.Instance.ConnectedDevice;
        }
    }

    public bool IsSearching
    {
        get => _isSearching;
        set => ChangeProperty(ref _isSearching, value);
    }

    public bool NotExportingPatients
    {
        get => _notExportingPatients;
        set => ChangeProperty(ref _notExportingPatients, value);
    }

    public string MultiSelectionTitle
    {
        get => _multiSelectionTitle;
        set => ChangeProperty(ref _multiSelectionTitle, value);
    }

    public bool IsArtiQ_01Version => true;

    /// <summary>
    /// Created lazily on the first read, and that read also triggers the first LoadWorkLists. The
    /// field is assigned before the load, so the load's own reads of WorklistItems do not recurse.
    /// </summary>
    public ObservableCollection<WorklistItemViewModel> WorklistItems
    {
        get
        {
            if (_worklistItems == null)
            {
                _worklistItems = new ObservableCollection<WorklistItemViewModel>();
                LoadWorkLists();
            }

            return _worklistItems;
        }
        private set => ChangeProperty(ref _worklistItems, value);
    }

    /// <summary>
    /// Both accessors make sure the backing field exists. The setter then replaces it with value,
    /// and if value is null the next get creates a new empty collection.
    /// </summary>
    public ObservableCollection<WorklistSelectedItem> PatientsOrTestsSelected
    {
        get
        {
            if (_patientsOrTestsSelected == null)
            {
                _patientsOrTestsSelected = new ObservableCollection<WorklistSelectedItem>();
            }
            return _patientsOrTestsSelected;
        }
        set
        {
            if (_patientsOrTestsSelected == null)
            {
                _patientsOrTestsSelected = new ObservableCollection<WorklistSelectedItem>();
            }
            ChangeProperty(ref _patientsOrTestsSelected, value);
        }
    }

    public bool IsUpsertPopupVisible
    {
        get => _isUpsertPopupVisible;
        private set
        {
            // The background dims to 0.2 while the popup shows and returns to 1 when it hides, and
            // this is set before the visibility change is raised.
            BackgroundOpacity = value ? .2 : 1;
            ChangeProperty(ref _isUpsertPopupVisible, value);
        }
    }

    public string WorklistUpsertMessageText
    {
        get => _worklistUpsertMessageText;
        private set => ChangeProperty(ref _worklistUpsertMessageText, value);
    }

    public string WorklistUpsertNameValue
    {
        get => _worklistUpsertNameValue;
        set => ChangeProperty(ref _worklistUpsertNameValue, value);
    }

    public double BackgroundOpacity
    {
        get => _backgroundOpacity;
        private set => ChangeProperty(ref _backgroundOpacity, value);
    }

    /// <summary>
    /// Goes through the lazy WorklistItems getter, so the first access can start a load.
    /// </summary>
    public bool HasItems => WorklistItems.Count > 0;

    public WorklistItemViewModel SelectedWorkListItem
    {
        get => _selectedWorkListItem;
        // Clears IsSelected on every item, marks the new item, stores it, reloads its patients and
        // copies its name into MultiSelectionTitle. Setting null empties the patient list, because
        // LoadWorkListPatientsAsync clears the list before it checks the selection.
        set
        {
            ResetWorklistSelection();
            if(value != null)
                value.IsSelected = true;

            ChangeProperty(ref _selectedWorkListItem, value);
            // LoadWorkListPatientsAsync is async void, so the setter returns before the patients
            // have loaded.
            LoadWorkListPatientsAsync();
            MultiSelectionTitle = _selectedWorkListItem?.Name;
        }
    }

    public Action<string> SearchCallback
    {
        // Falls back to StartWorklistSearch when no callback has been assigned.
        get => _searchCallback ??= StartWorklistSearch;
        set => ChangeProperty(ref _searchCallback, value);
    }

    public bool IsPrintVisible { get; set; }
    public bool IsSendToVisible { get; }


    /// <summary>
    /// Each read of a command property below builds a new command object that wraps its handler.
    /// </summary>
    public SimpleCommand AddWorkListItemCommand => new SimpleCommand(CreateNewWorkListItem);

    public SimpleCommand EditWorkListItemCommand => new SimpleCommand(EditNewWorkListItem);

    public SimpleCommand ConfirmCommand => new SimpleCommand(ConfirmUpsertWorklistAsync);

    public SimpleCommand CancelCommand => new SimpleCommand(CancelUpsertWorklist);

    public RelayCommand WorklistManagerCommand => new RelayCommand(WorklistManagerActions);

    /// <summary>
    /// parameter is cast directly: it must be an int patient id for SUGGESTED_PATIENT_CLICK and a
    /// bool for both ordering events. A boxed value of another type throws InvalidCastException.
    /// </summary>
    public override void OnEventChanged(DesertEvent appEvent, object parameter)
    {
        switch (appEvent)
        {
            case DesertEvent.SUGGESTED_PATIENT_CLICK:
                AddSelectedPatientToWorklistAsync((int)parameter);
                break;
            // Both ordering events take the direction from parameter, not from which event fired,
            // and then reload the list, which also clears the current selection.
            case DesertEvent.ORDERING_BY_ASC:
                _searchArguments.OrderBy = PatientSearchConfiguration.OrderType.BY_NAME;
                _searchArguments.IsAscendingOrder = (bool)parameter;
                LoadWorkLists();
                break;
            case DesertEvent.ORDERING_BY_DESC:
                _searchArguments.OrderBy = PatientSearchConfiguration.OrderType.BY_NAME;
                _searchArguments.IsAscendingOrder = (bool)parameter;
                LoadWorkLists();
                break;
            case DesertEvent.REFRESH_WORKLIST_PATIENTS:
                LoadWorkListPatientsAsync();
                break;
        }
    }
    
    /// <summary>
    /// Null or empty names are ignored and leave the popup open. The name is trimmed before the
    /// lookup, so ' ICU ' and 'ICU' find the same worklist.
    /// </summary>
    private async Task ConfirmUpsertWorklistAsync()
    {
        if (string.IsNullOrEmpty(WorklistUpsertNameValue))
            return;

        // Resolved outside the try so that the finally block disposes it on every exit, including
        // the early returns for duplicate names.
        var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IWorkListUnitOfWork>();

        try
        {
            WorklistUpsertNameValue = WorklistUpsertNameValue.Trim();

            var existWorkList = await unitOfWork.GetByNameAsync(WorklistUpsertNameValue, true);

            SaveActionResult saveActionResult;

            Worklist workListToSave;
            // Create rejects any existing worklist with this name. Update rejects only a worklist
            // whose Id differs from the selected item's Id, so renaming a worklist to its current
            // name is allowed.
            if (_currentWorklistOperation == WorklistOperationType.Create)
            {
                if (existWorkList != null)
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.AlreadyExistingWorklist);
                    return;
                }

                 workListToSave = new Worklist
                {
                    Name = WorklistUpsertNameValue,
                    Origin = WorklistOrigin.CREATED_BY_USER
                };
            }
            else
            {
                if (existWorkList != null)
                {
                    if (existWorkList.Id.ToString() != SelectedWorkListItem?.Id)
                    {
                        ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.AlreadyExistingWorklist);
                        return;
                    }
                }

                // A missing or non-numeric Id becomes 0, and 0 is passed to GetByIdAsync.
                int idWorklist = int.TryParse(SelectedWorkListItem?.Id, out var parsedWorklist) ? parsedWorklist : 0;
                var worklistToUpdate = await unitOfWork.GetByIdAsync(idWorklist, true);

                workListToSave = worklistToUpdate;
                if (workListToSave != null)
                {
                    workListToSave.Name = WorklistUpsertNameValue;
                }
            }

            saveActionResult = await unitOfWork.SaveEntity(workListToSave);

            if (saveActionResult.IsSuccessful)
            {
                // LoadWorkLists clears the selection and rebuilds the items, so the saved worklist
                // is found again by its string Id and reselected, which also loads its patients.
                // SingleOrDefault throws if two items share that Id.
                LoadWorkLists();
                SelectedWorkListItem = WorklistItems.SingleOrDefault(i => i.Id == workListToSave?.Id.ToString());
            }
            else
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.SaveError);
            }

            // The popup closes and the name clears after both a successful and a failed save. The
            // duplicate-name returns skip this step and leave the popup open for correction.
            IsUpsertPopupVisible = false;
            WorklistUpsertNameValue = string.Empty;
        }
        finally
        {
            unitOfWork?.Dispose();
        }
    }
    

    /// <summary>
    /// Prefills the popup with the current name. The Update flag is what sends the later confirm
    /// down the rename path.
    /// </summary>
    private void EditNewWorkListItem()
    {
        WorklistUpsertMessageText = AppResources4.EditWorkList;
        WorklistUpsertNameValue = SelectedWorkListItem?.Name;
        IsUpsertPopupVisible = true;
        _currentWorklistOperation = WorklistOperationType.Update;
    }

    /// <summary>
    /// Leaves _currentWorklistOperation as it was, because the next opening of the popup sets it
    /// again.
    /// </summary>
    private void CancelUpsertWorklist()
    {
        WorklistUpsertNameValue = string.Empty;
        IsUpsertPopupVisible = false;
    }

    /// <summary>
    /// Clears the selection first, which also empties the patient list, then rebuilds an item for
    /// each undeleted worklist that matches _searchArguments. The unit of work is disposed when the
    /// method ends, after the loop has read PatientList.Count for each worklist.
    /// </summary>
    private void LoadWorkLists()
    {
        SelectedWorkListItem = null;
        WorklistItems.Clear();

        using var workListUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IWorkListUnitOfWork>();

        foreach (var worklist in workListUnitOfWork.GetAllUndelete(_searchArguments))
        {
            string worklistOriginText = GetWorklistOriginText(worklist.Origin);

            WorklistItems.Add(new WorklistItemViewModel(
                                                        worklist.PatientList.Count,
                                                        worklist.Id.ToString(),
                                                        worklist.Name,
                                                        worklist.CreationDate.ToShortDateString(),
                                                        worklistOriginText
                                                       )
                              );
        }
    }

    /// <summary>
    /// Any origin other than the two handled here maps to an empty label.
    /// </summary>
    private string GetWorklistOriginText(WorklistOrigin workListOrigin)
    {
        switch (workListOrigin)
        {
            case WorklistOrigin.CREATED_BY_USER:
                return AppResources4.CreatedByUser;
            case WorklistOrigin.IMPORTED_FROM_EMR:
                return AppResources4.ImportedFromEMR;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Only platinum versions can create worklists. Other versions get the purchase popup, and the
    /// popup state and operation flag are left unchanged.
    /// </summary>
    private void CreateNewWorkListItem()
    {
        if(!VersionUtility.IsPlatinumVersion)
        {
            AdvertisementService.ShowPopupToBuyPlatinum();
            return;
        }
        WorklistUpsertMessageText = AppResources4.CreateANewWorkList;
        IsUpsertPopupVisible = true;
        _currentWorklistOperation = WorklistOperationType.Create;
    }

    /// <summary>
    /// Declared async void, so callers cannot await it. The patient list is cleared before the
    /// selection is checked, so a null selection leaves the list empty.
    /// </summary>
    private async void LoadWorkListPatientsAsync()
    {
        PatientsOrTestsSelected.Clear();

        if (SelectedWorkListItem == null)
            return;

        // int.Parse throws on a non-numeric Id. Item Ids come from worklist.Id.ToString() in
        // LoadWorkLists.
        int idWorklist = int.Parse(SelectedWorkListItem.Id);

        using var workListUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IWorkListUnitOfWork>();
        var selectedWorklist = await workListUnitOfWork.GetByIdAsync(idWorklist, false);

        if (selectedWorklist == null)
        {
            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.NoValidWorklistFound);
            return;
        }
        
        // Rows are added in the order PatientList returns them, and each relation's Order is
        // copied onto its row.
        foreach (var workListRelation in selectedWorklist.PatientList)
        {
            var patient = workListRelation.Patient;
            var patientViewModel = new WorklistSelectedItem()
            {
                Id = patient.Id,
                FirstName = patient.FirstName,
                LastName = patient.LastName,
                Order = workListRelation.Order,
                CompleteName = GetCompleteName(patient),
                CompleteNameAsInDatabase = patient.LastName + " " + patient.FirstName,
                IsTestView = false,
                Gender = patient.Gender.ToCustomString(),
                GenderCode = patient.Gender,
                NameIntitials = PatientService.GetInitials(patient.LastName, patient.FirstName),
                Code = patient.Code,
                YearsOld = $"{(int)patient.Age:0}",
                ShowThreePointMenu = true,
                Height = patient.Height,
                Weight = patient.Weight,
                DateOfBirth = patient.DateOfBirth,
                Ethnicity = patient.Ethnicity,
            };
            // These four callbacks tie each patient row back to this view model. Every handler
            // acts on the worklist that is selected when it runs.
            patientViewModel.OnDelete += RemovePatientFromWorklistAsync;
            patientViewModel.OnGotoLastTest += GotoPatientLastTest;
            patientViewModel.OnMoveBackward += PatientMoveBackwardAsync;
            patientViewModel.OnMoveForward += PatientMoveForwardAsync;

            PatientsOrTestsSelected.Add(patientViewModel);
        }

        // Updates the count shown on the worklist entry after each reload, so adding or removing a
        // patient shows there without rebuilding the worklist list.
        SelectedWorkListItem.PatientsCount = selectedWorklist.PatientList.Count;
    }

    /// <summary>
    /// Takes the patient's session with the latest DateAndTime, makes it the current patient and
    /// session, switches the main menu to ARCHIVE and opens that session's detail screen. A patient
    /// with no sessions gets a warning and nothing changes.
    /// </summary>
    private void GotoPatientLastTest(int patientId)
    {
        using ISpirometryUnitOfWork spirometryUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISpirometryUnitOfWork>();

        var patientTests = spirometryUnitOfWork
            .GetSpiroSessionsByPatientId(patientId)
            .OrderBy(s => s.DateAndTime)
            .LastOrDefault();

        if (patientTests is null)
        {
            ValneviaMessageBox.Instance.ShowWarningMessage(AppResources.NotYetSessionForThisPatient);
            return;
        }

        SelectedPatientUtility.CurrentSelectedPatient = patientTests.Patient;
        SelectedPatientUtility.CurrentSelectedSession = patientTests;

        // A Spirometry session opens with TrialTypeCode.NOT_DEFINE, and every other session type
        // opens on FVC.
        var lastTrialOfLastSession = patientTests.SessionType == SessionType.Spirometry ? TrialTypeCode.NOT_DEFINE : TrialTypeCode.FVC;

        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.CHANGED_MAIN_MENU, MainMenuItem.ARCHIVE);
        SessionLoadUtility.LoadSessionDetailsScreen(patientTests, lastTrialOfLastSession);
    }


    /// <summary>
    /// Asks for confirmation first. After the removal attempt the patient list reloads whether or
    /// not it worked, and a null result is reported as a saving error.
    /// </summary>
    private async void RemovePatientFromWorklistAsync(int patientId)
    {
        bool confirmation = ValneviaMessageBox.Instance.AskForConfirmationDialog(AppResources4.AreYouSureToDeleteThisPatientFromWorkList, null, null);

        if (!confirmation)
            return;

        if (!int.TryParse(SelectedWorkListItem?.Id, out int worklistId))
        {
            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.NoValidWorklistFound);
            return;
        }

        using var workListUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IWorkListUnitOfWork>();

        var saveActionResult = await workListUnitOfWork.RemovePatientFromWorkListAsync(worklistId, patientId);

        if (saveActionResult is null)
            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.SavingError);

        LoadWorkListPatientsAsync();
    }

    /// <summary>
    /// Adds the last-name parts and then the first-name parts, each passed through Capitalize and
    /// followed by one space, and trims the end. Last name 'Doe' and first name 'Jane Ann' give
    /// three parts in the order Doe, Jane, Ann.
    /// </summary>
    private string GetCompleteName(Patient patient)
    {
        string completeName = string.Empty;

        patient.LastName.Split(' ').ForEach(name => completeName += name.Capitalize() + " ");
        patient.FirstName.Split(' ').ForEach(name => completeName += name.Capitalize() + " ");

        return completeName.Trim();
    }

    /// <summary>
    /// obj is cast to MainMenuItem, so the command parameter must be that enum, and items not
    /// listed do nothing. Only the delete is awaited; the other actions are started and not
    /// awaited.
    /// </summary>
    private async void WorklistManagerActions(object obj)
    {
        var menuItem = (MainMenuItem)obj;

        switch (menuItem)
        {
            case MainMenuItem.DELETE:
                await DeleteWorkListAsync();
                break;
            case MainMenuItem.ADD_PATIENT:
                AddPatientToWorklist();
                break;
            case MainMenuItem.SEND_TO:
                SendWorklistToDevice();
                break;
            case MainMenuItem.EXPORT_EXCEL:
                // While an export is running NotExportingPatients is false, so a second request is
                // dropped.
                if (NotExportingPatients)
                    ExportWorklistToExcelAsync();
                break;
            case MainMenuItem.PRINT:
                PrintWorkList();
                break;
        }
    }

    private void PrintWorkList()
    {
        DrataRaDependencyInjector.Instance.Resolve<IValneviaMessageBox>().ShowErrorMessage("This feature is not yet available.", null);
    }

    /// <summary>
    /// The flag stays false for the whole export and is set back to true at the end. A null lookup
    /// result is reported as a retrieval failure, and an empty name or an empty patient list is
    /// reported as an empty worklist.
    /// </summary>
    private async void ExportWorklistToExcelAsync()
    {
        NotExportingPatients = false;

        var workListInfo = await GetWorkingListPatientsAsync();

        if (workListInfo is null)
            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.ImpossibleGetWorkListPatients);
        else
        {
            var patients = workListInfo.Item2;
            var creationCompleted = !string.IsNullOrEmpty(workListInfo.Item1) && patients is not null && patients.Count > 0;

            if (creationCompleted)
            {
                if(await CreateExcelFileAsync(workListInfo))
                    ValneviaMessageBox.Instance.ShowInfoMessage(AppResources4.WorkListPatientsExportSuccess);
            }
            else
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.NoPatientsInWorkList);
        }

        NotExportingPatients = true;
    }

    /// <summary>
    /// Returns true only after the workbook is saved. A cancelled dialog returns false, and any
    /// exception while building or saving shows an error and returns false. Nothing here is
    /// awaited, so the method, including the modal dialog, runs synchronously.
    /// </summary>
    private async Task<bool> CreateExcelFileAsync(Tuple<string, List<Patient>> workListNameAndPatients)
    {
        using (var saveFileDialog = new SaveFileDialog())
        {
            saveFileDialog.Filter = "Excel File|*.xlsx";
            // The suggested file name is the hyphenated worklist name followed by a resource
            // suffix.
            saveFileDialog.FileName = workListNameAndPatients.Item1 + AppResources4.PatientsXlsx;

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
                try
                {
                    var patient = workListNameAndPatients.Item2;

                    using var workbook = new XLWorkbook();

                    var worksheet = workbook.Worksheets.Add("Sheet1");

                    for (var i = 0; i < ExportPatientsExcelHeaders.Length; i++)
                    {
                        worksheet.Cell(1, i + 1).Value = ExportPatientsExcelHeaders[i];
                    }

                    // A1:H1 covers exactly the eight header columns written above.
                    var headerRange = worksheet.Range("A1:H1");
                    headerRange.Style.Font.Bold = true;
                    headerRange.Style.Fill.BackgroundColor = XLColor.LightGray;
                    headerRange.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                    headerRange.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;

                    // Data starts on row 2 below the header, and column A holds a 1-based
                    // position. The third patient (i = 2) goes on row 4 with position 3.
                    for (var i = 0; i < patient.Count; i++)
                    {
                        var current = patient[i];

                        worksheet.Cell(i + 2, 1).Value = i + 1;
                        worksheet.Cell(i + 2, 2).Value = current.FirstName;
                        worksheet.Cell(i + 2, 3).Value = current.LastName;
                        worksheet.Cell(i + 2, 4).Value = current.DateOfBirth.ToShortDateString();
                        worksheet.Cell(i + 2, 5).Value = current.Gender.ToCustomString();
                        worksheet.Cell(i + 2, 6).Value = current.Ethnicity.ToString();
                        worksheet.Cell(i + 2, 7).Value = current.Height;
                        worksheet.Cell(i + 2, 8).Value = current.Weight;
                    }

                    // The used range covers the header and the data, A1 to H(n+1) for n patients,
                    // and it gets thin black borders inside and outside.
                    var outsideBorders = worksheet.RangeUsed();

                    outsideBorders.Style.Border.OutsideBorder =
                        outsideBorders.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    outsideBorders.Style.Border.OutsideBorderColor =
                        outsideBorders.Style.Border.InsideBorderColor = XLColor.Black;

                    // Centers every cell on the sheet, header cells included.
                    worksheet.Cells().Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                    worksheet.Cells().Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;

                    // Fits each column to its content first and then adds 2 units of width. Rows
                    // below get the same treatment with height, so the padding is applied after
                    // the fit.
                    worksheet.Columns().AdjustToContents();

                    foreach (IXLColumn column in worksheet.ColumnsUsed())
                    {
                        column.Width += 2;
                    }

                    worksheet.Rows().AdjustToContents();

                    foreach (IXLRow row in worksheet.RowsUsed())
                    {
                        row.Height += 2;
                    }

                    workbook.SaveAs(saveFileDialog.FileName);
                    return true;
                }
                catch (Exception)
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.ErrorDuringWorkListPatientsExport);
                }
        }

        return false;
    }

    /// <summary>
    /// Checks in order for a connected device, worklist support on that device, a USB connection
    /// and a non-empty patient list. Each failed check shows its own warning and stops, and the
    /// user is asked to confirm only after all four pass.
    /// </summary>
    private void SendWorklistToDevice()
    {
        if (Device == null)
        {
            ValneviaMessageBox.Instance.ShowWarningMessage(AppResources.DeviceNotConnected);
            return;
        }

        if(!Device.Info.CanManageWorklist())
        {
            ValneviaMessageBox.Instance.ShowWarningMessage(AppResources4.DeviceNotManageWorklist);
            return;
        }

        if (Device.CommunicationType != CommunicationType.USB)
        {
            ValneviaMessageBox.Instance.ShowWarningMessage(AppResources4.TheWorklistCanBeUsedByUsb);
            return;
        }

        if (PatientsOrTestsSelected.Count == 0)
        {
            ValneviaMessageBox.Instance.ShowWarningMessage(AppResources4.ErrorEmptyWorklist);
            return;
        }

        bool confirmation = ValneviaMessageBox.Instance.AskForConfirmationDialog(AppResources4.AreYouSureToSendWorklist, null, null);

        if (!confirmation)
            return;

        // Patients are rebuilt from the row view models rather than reloaded from storage, with
        // null names replaced by empty strings. Both predicted-value arguments are fixed GLI
        // settings.
        var configuration = new WorkingListUploadingConfiguration(
            PatientsOrTestsSelected.Select(p => new Patient
            {
                Id = p.Id,
                FirstName = p.FirstName ?? string.Empty,
                LastName = p.LastName ?? string.Empty,    
                Code = p.Code,
                Height = p.Height,
                Weight = p.Weight,
                DateOfBirth = p.DateOfBirth, 
                Gender = p.GenderCode,
                Ethnicity = p.Ethnicity
            }).ToList(),
            PredictedValuesProvider.GLI_Race_Neutral,
            TordaTix.Extensions.PredictedValuesProviderExtension.GetPredictedProviderStandard(PredictedValuesProvider.GLI)
            );

        // Runs on the same configuration object just before that object is passed to
        // UploadWorkingList.
        ParserBase.ConvertPatientsToWorkingListArea(configuration);

        // Device is read again here because the property fetches the current connection on each
        // access. A false upload result shows the error message.
        if (Device != null && Device.UploadWorkingList(configuration))
            ValneviaMessageBox.Instance.ShowInfoMessage(AppResources4.WorklistSentToDevice);
        else
            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.ErrorSendingWorklist);
    }

    /// <summary>
    /// Only opens the suggestion popup. The actual adding happens in
    /// AddSelectedPatientToWorklistAsync when the SUGGESTED_PATIENT_CLICK event arrives.
    /// </summary>
    private void AddPatientToWorklist()
    {
        var vm = new WorklistPatientsSuggestedViewModel();
        PopupUtility.ShowNewPopup(new PatientsSuggestedPopup() { DataContext = vm }, PopupType.PATIENTS_SUGGESTED_POPUP);
    }

    /// <summary>
    /// After confirmation, deletes the selected worklist by its numeric Id. Every path that was not
    /// cancelled reloads the list, which also clears the selection and the patient list.
    /// </summary>
    private async Task DeleteWorkListAsync()
    {
        bool confirmation = ValneviaMessageBox.Instance.AskForConfirmationDialog(AppResources4.AreYouSureToDeleteWorkList, null, null);

        if (!confirmation)
            return;

        using var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IWorkListUnitOfWork>();
        if (int.TryParse(SelectedWorkListItem?.Id, out var workListId))
        {
            var saveResult = await unitOfWork.DeleteWorkListAsync(workListId);

            if (!saveResult)
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.SaveError);
        }
        else
        {
            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.NoValidWorklistFound);
        }

        LoadWorkLists();
    }

    /// <summary>
    /// Does nothing when no worklist is selected. A null relation id is reported as a save error,
    /// and the patient list reloads either way.
    /// </summary>
    private async void AddSelectedPatientToWorklistAsync(int patientId)
    {
        if (SelectedWorkListItem == null)
            return;

        using var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IWorkListUnitOfWork>();

        var isSuccessful = int.TryParse(SelectedWorkListItem.Id, out var worklistId);

        if(!isSuccessful)
        {
            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.NoValidWorklistFound);
        }

        var relationId = await unitOfWork.AddPatientToWorkListAsync(worklistId, patientId);

        if (relationId == null)
            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.SaveError);

        LoadWorkListPatientsAsync();
    }

    /// <summary>
    /// Reads WorklistItems through its getter, so on the very first call this creates the
    /// collection and loads the worklists.
    /// </summary>
    private void ResetWorklistSelection()
    {
        foreach (var worklist in WorklistItems)
        {
            worklist.IsSelected = false;
        }
    }

    /// <summary>
    /// Skips the search while one is running, or when the trimmed text equals the stored filter.
    /// Typing 'abc ' after 'abc' is skipped because 'abc ' trims to 'abc'.
    /// </summary>
    private void StartWorklistSearch(string searchString)
    {
        if (IsSearching)
            return;

        if (searchString.Trim() == _searchArguments.TextSearch)
            return;

        // The flag is set and cleared around a synchronous load.
        IsSearching = true;

        _searchArguments.TextSearch = searchString;
        LoadWorkLists();

        IsSearching = false;
    }

    /// <summary>
    /// Moves the patient one step forward through the unit of work and then reloads the list so the
    /// new Order values show. A null result is reported as a save error.
    /// </summary>
    private async void PatientMoveForwardAsync(int patientId)
    {
        using var workListUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IWorkListUnitOfWork>();

        if (!int.TryParse(SelectedWorkListItem?.Id, out int worklistId))
        {
            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.NoValidWorklistFound);
        }

        var saveActionResult = await workListUnitOfWork.MovePatientOrderAsync(worklistId, patientId, MovingDirection.Forward);

        if (saveActionResult is null)
            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.SaveError);

        LoadWorkListPatientsAsync();
    }

    /// <summary>
    /// Same flow as the forward move, using MovingDirection.Backward.
    /// </summary>
    private async void PatientMoveBackwardAsync(int patientId)
    {
        using var workListUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IWorkListUnitOfWork>();

        if (!int.TryParse(SelectedWorkListItem?.Id, out int worklistId))
        {
            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.NoValidWorklistFound);
        }

        var saveActionResult = await workListUnitOfWork.MovePatientOrderAsync(worklistId, patientId, MovingDirection.Backward);

        if (saveActionResult is null)
            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.SaveError);

        LoadWorkListPatientsAsync();
    }

    /// <summary>
    /// Returns null if the selected Id is not numeric, the worklist or its patient list is missing,
    /// the name is empty, or anything throws. Otherwise it returns the trimmed name with spaces
    /// turned into hyphens, so ' Ward 3 ' becomes 'Ward-3', together with the patients in
    /// PatientList order.
    /// </summary>
    private async Task<Tuple<string, List<Patient>>> GetWorkingListPatientsAsync()
    {
        var patientList = new List<Patient>();
        Tuple<string, List<Patient>> workListNameAndPatients = null;

        try
        {
            using var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IWorkListUnitOfWork>();

            if (int.TryParse(SelectedWorkListItem?.Id, out int idWorklist))
            {
                var workList = await unitOfWork.GetByIdAsync(idWorklist, false);

                if (workList is not null && workList?.PatientList is not null)
                {
                    if (!string.IsNullOrEmpty(workList?.Name))
                    {
                        string adjustedName = workList.Name.Trim().Replace(" ", "-");

                        patientList.AddRange(workList.PatientList.Select(relation => relation.Patient));
                        workListNameAndPatients = new Tuple<string, List<Patient>>(adjustedName, patientList);
                    }
                }
            }
        }
        catch (Exception)
        {
            return null;
        }

        return workListNameAndPatients;
    }
}
