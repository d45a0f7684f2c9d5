/*
 * Backs a popup where the user enters a dosage and a concentration for one agent, each with its
 * own measure unit, and can add new measure units. Both unit lists come from a single measure-unit
 * query, split by whether the description contains a slash or a backslash. Confirm has two paths
 * chosen by IsCreationPopupVisible. While the creation sub-popup is shown, it saves a new unit and
 * appends it to the matching list. Otherwise it validates the values, publishes a
 * SelectedDosageParam through AppEventsNotificationCenter and closes the popup. The step number
 * decides which inputs are editable and whether zero values pass validation.
 */
using SyviVia.Interfaces.UnitOfWork;
using BradeRio;
using System.Collections.ObjectModel;
using System.Windows.Input;
using DrataRa.Enums;
using DrataRa.Extensions;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.ViewModels.SpirometryExams.Results.Elements.Parameters;
using DrataRa.Views;

namespace DrataRa.ViewModels
{
    public class DosageManagementPopupViewModel : DesertViewModel
    {
        #region Fields
        
        /// <summary>
        /// May be null; LoadItems then shows "---" as the name, and the null is still passed into
        /// SelectedDosageParam.
        /// </summary>
        private readonly BcAgent? _bcAgent;

        /// <summary>
        /// Step 0 allows editing the units but not the quantity, and IsValidValues accepts zero
        /// values on it; any positive step reverses both rules.
        /// </summary>
        private readonly int _stepNumber;

        private bool _isCreationPopupVisible;

        private MeasureUnit _selectedDosageMeasureUnit;

        private MeasureUnit _selectedConcentrationMeasureUnit;

        private string _creationConfirmMessageText = string.Empty;

        /// <summary>
        /// Both values start at 0, which passes IsValidValues on step 0 without user input.
        /// </summary>
        private float? _bcAgentDosage = 0;

        private float? _bcAgentConcentration = 0;

        private string _itemDescription = string.Empty;

        private string _confirmButtonText = AppResources.Confirmation;

        #endregion

        #region Ctor

        /// <summary>
        /// Fills three hard-coded units and a sample name and dosage without querying the store,
        /// and selects the last sample unit; _stepNumber stays 0 and _bcAgent stays null.
        /// </summary>
        public DosageManagementPopupViewModel()
        {
            _dosageMeasureUnits = new ObservableCollection<MeasureUnit>
            {
                new(){Id = 1, Description = "unit1"},
                new(){Id = 1, Description = "unit2"},
                new(){Id = 1, Description = "unit3"}
            };
            _selectedDosageMeasureUnit = _dosageMeasureUnits.LastOrDefault()!;
            _bcAgentDosage = 10.5f;
            _bcAgentName = "FakeBcAgent";
        }

        /// <summary>
        /// The already-used ids preselect units in the loaded lists; null or non-positive ids leave
        /// the selection empty.
        /// </summary>
        public DosageManagementPopupViewModel(BcAgent? bcAgent,
                                              int stepNumber,
                                              int? alreadyUsedDosageMeasureUnitId = null,
                                              int? alreadyUsedConcentrationMeasureUnitId = null)
        {
            _bcAgent = bcAgent;
            _stepNumber = stepNumber;
            // LoadItems is async void, so the constructor returns before the lists are filled;
            // preselection happens only after the query completes.
            LoadItems(alreadyUsedDosageMeasureUnitId, alreadyUsedConcentrationMeasureUnitId);
        }

        #endregion

        #region Properties

        /// <summary>
        /// These two flags are complementary for any step of 0 or above; a negative step number
        /// makes both false.
        /// </summary>
        public bool IsPossibleModifyQuantity => _stepNumber > 0;
        public bool IsPossibleModifyUnitOfMeasure => _stepNumber == 0;
        public string BcAgentQuantityInfo => _stepNumber == 0 ? AppResources4.BcAgentQuantityFixedForFirstStep : AppResources4.BcAgentQuantity;

        public bool IsCreationPopupVisible
        {
            get { return _isCreationPopupVisible; }
            set { ChangeProperty(ref _isCreationPopupVisible, value); }
        }

        public string CreationConfirmMessageText
        {
            get { return _creationConfirmMessageText; }
            private set { ChangeProperty(ref _creationConfirmMessageText, value); }
        }

        public string ItemDescription
        {
            get { return _itemDescription; }
            set { ChangeProperty(ref _itemDescription, value); }
        }

        public string ConfirmButtonText
        {
            get { return _confirmButtonText; }
            set { ChangeProperty(ref _confirmButtonText, value); }
        }

        private string _bcAgentName = string.Empty;

        public string BcAgentName
        {
            get => _bcAgentName;
            private set
            {
                ChangeProperty(ref _bcAgentName, value);
            }
        }

        /// <summary>
        /// A null can be stored here, for example when LoadItems finds no unit with the requested
        /// id; IsValidValues then rejects the confirmation.
        /// </summary>
        public MeasureUnit? SelectedDosageMeasureUnit
        {
            get { return _selectedDosageMeasureUnit; }
            set
            {
                ChangeProperty(ref _selectedDosageMeasureUnit, value!);
            }
        }

        public MeasureUnit? SelectedConcentrationMeasureUnit
        {
            get { return _selectedConcentrationMeasureUnit; }
            set
            {
                ChangeProperty(ref _selectedConcentrationMeasureUnit, value!);
            }
        }

        public float? BcAgentDosage
        {
            get { return _bcAgentDosage; }
            set
            {
                ChangeProperty(ref _bcAgentDosage, value);
            }
        }

        public float? BcAgentConcentration
        {
            get { return _bcAgentConcentration; }
            set
            {
                ChangeProperty(ref _bcAgentConcentration, value);
            }
        }

        private ObservableCollection<MeasureUnit> _dosageMeasureUnits = new();

        public ObservableCollection<MeasureUnit> DosageMeasureUnits
        {
            get => _dosageMeasureUnits;
            private set
            {
                ChangeProperty(ref _dosageMeasureUnits, value);
            }
        }

        private ObservableCollection<MeasureUnit> _concentrationMeasureUnits = new();

        public ObservableCollection<MeasureUnit> ConcentrationMeasureUnits
        {
            get => _concentrationMeasureUnits;
            private set
            {
                ChangeProperty(ref _concentrationMeasureUnits, value);
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Each read builds a new SimpleCommand around the same handler.
        /// </summary>
        public ICommand ConfirmCommand => new SimpleCommand(Save);

        public ICommand CancelCommand => new SimpleCommand(Abort);

        public ICommand InsertCommand => new SimpleCommand(Insert);
        #endregion

        /// <summary>
        /// One GetAll call feeds both lists. A description containing '/' or '\' goes to the
        /// concentration list (e.g. "mg/ml"); any other goes to the dosage list (e.g. "mg"). Each
        /// list is sorted by description.
        /// </summary>
        private async void LoadItems(int? selectedDosageMeasureUnitId,
                                     int? selectedConcentrationMeasureUnitId)
        {
            BcAgentName = _bcAgent?.Description ?? "---";

            // The unit of work is resolved for this call only and disposed when the method ends.
            using var measureUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IMeasureUnitUnitOfWork>();

            var measureUnits = await measureUnitOfWork.GetAll<MeasureUnit>();
            DosageMeasureUnits = new ObservableCollection<MeasureUnit>(measureUnits.
                                                                       Where(u => !u.Description.Contains('/')
                                                                                && !u.Description.Contains('\\')).
                                                                       OrderBy(u => u.Description));
            ConcentrationMeasureUnits = new ObservableCollection<MeasureUnit>(measureUnits.
                                                                              Where(u => u.Description.Contains('/') ||
                                                                                         u.Description.Contains('\\')).
                                                                              OrderBy(u => u.Description));
            // A null id makes the comparison false, so nothing is selected. An id missing from the
            // filtered list, such as a concentration id passed as the dosage id, selects null.
            if (selectedDosageMeasureUnitId > 0)
                SelectedDosageMeasureUnit = DosageMeasureUnits.FirstOrDefault(u => u.Id == selectedDosageMeasureUnitId);
            if (selectedConcentrationMeasureUnitId > 0)
                SelectedConcentrationMeasureUnit = ConcentrationMeasureUnits.FirstOrDefault(u => u.Id == selectedConcentrationMeasureUnitId);
        }

        /// <summary>
        /// Routes Confirm to the creation sub-popup when it is open, otherwise to the final
        /// selection.
        /// </summary>
        private async Task Save()
        {
            if (IsCreationPopupVisible == true)
                await SaveNewMeasure();
            else
                SelectMeasureAndExit();
        }

        private void SelectMeasureAndExit()
        {
            if (IsValidValues() == false)
                return;

            _bcAgentDosage.RoundAndTruncate3Digits();
            // The .Value reads cannot throw here because IsValidValues has already rejected null
            // values.
            var selectedItem = new SelectedDosageParam(
                _bcAgent,
                BcAgentDosage!.Value,
                SelectedDosageMeasureUnit,
                BcAgentConcentration!.Value,
                SelectedConcentrationMeasureUnit);
            // The selection is published before the visibility event and before the popup is
            // closed, so listeners receive the values while the popup still exists.
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.UpdateSelectedDosageParam, selectedItem);
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.IsPopupVisibleChanged, false);
            PopupUtility.ClosePopup();
        }

        /// <summary>
        /// The unit is built from the trimmed text and classified by the same slash rule as
        /// LoadItems, so it lands in the list a reload would put it in. It is appended at the end,
        /// not in sorted order. On failure the sub-popup stays open.
        /// </summary>
        private async Task SaveNewMeasure()
        {
            if (IsSaveNewMeasureOk() == false)
                return;

            var measure = new MeasureUnit
            {
                Description = ItemDescription.Trim(),
            };

            using var measureUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IMeasureUnitUnitOfWork>();
            var saveResult = await measureUnitOfWork.SaveEntity(measure, true);
            if (saveResult.IsSuccessful)
            {
                if (measure.Description.Contains('/') || measure.Description.Contains('\\'))
                    ConcentrationMeasureUnits.Add(measure);
                else
                    DosageMeasureUnits.Add(measure);
                IsCreationPopupVisible = false;
            }
            else
            {
                // A failed result is expected to carry an Exception, whose message is shown next
                // to the saving-error text.
                ValneviaMessageBox.Instance.ShowErrorMessage($"{AppResources4.SavingError}: {saveResult.Exception!.Message}");
            }
        }

        /// <summary>
        /// Cancel closes only the creation sub-popup when it is open; otherwise it closes the whole
        /// popup without publishing anything.
        /// </summary>
        private void Abort()
        {
            if (IsCreationPopupVisible == true)
                IsCreationPopupVisible = false;
            else
                PopupUtility.ClosePopup();
        }

        /// <summary>
        /// After this, Confirm is routed to SaveNewMeasure until the sub-popup is hidden again.
        /// </summary>
        private void Insert()
        {
            IsCreationPopupVisible = true;
            CreationConfirmMessageText = AppResources4.CreateMeasureUnit;
            ItemDescription = string.Empty;
        }

        /// <summary>
        /// Checks run in order, and the first failure shows its warning and stops. Example: step 0
        /// with dosage 0 passes, while step 2 with dosage 0 fails. A bad concentration reuses the
        /// dosage warning text.
        /// </summary>
        private bool IsValidValues()
        {
            if (BcAgentDosage is null || (_stepNumber > 0 && BcAgentDosage <= 0))
            {
                ValneviaMessageBox.Instance.ShowWarningMessage(AppResources4.BcAgentDosageNotValid);
                return false;
            }
            if (BcAgentConcentration is null || (_stepNumber > 0 && BcAgentConcentration <= 0))
            {
                ValneviaMessageBox.Instance.ShowWarningMessage(AppResources4.BcAgentDosageNotValid);
                return false;
            }
            if (SelectedDosageMeasureUnit is null)
            {
                ValneviaMessageBox.Instance.ShowWarningMessage(AppResources4.DosageMeasureUnitNotSelected);
                return false;
            }
            if (SelectedConcentrationMeasureUnit is null)
            {
                ValneviaMessageBox.Instance.ShowWarningMessage(AppResources4.ConcentrationMeasureUnitNotSelected);
                return false;
            }
            return true;
        }

        private bool IsSaveNewMeasureOk()
        {
            if (string.IsNullOrWhiteSpace(ItemDescription))
            {
                ValneviaMessageBox.Instance.ShowWarningMessage(AppResources4.EmptyDescriptionWarning);
                return false;
            }
            // The trimmed text is compared case-insensitively against both loaded lists, so " MG "
            // matches an existing "mg".
            if (DosageMeasureUnits.Concat(ConcentrationMeasureUnits).Any(u => u.Description.Equals(ItemDescription.Trim(), StringComparison.InvariantCultureIgnoreCase)))
            {
                ValneviaMessageBox.Instance.ShowWarningMessage(AppResources4.DuplicatedDescriptionWarning);
                return false;
            }
            return true;
        }
    }
}
