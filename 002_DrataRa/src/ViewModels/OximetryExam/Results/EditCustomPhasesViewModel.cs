/*
 * Manages the user's custom oximetry phases: it loads them, drives a create/edit form and a delete
 * confirmation, and sends each change to the phases service. Two collections are refreshed
 * together: CustomPhases for the list and AllOxiPhases for the uniqueness checks. The create and
 * edit handlers fill the form and set _isNewPhase. OnSave then validates the input, checks
 * uniqueness, saves and reloads. Deletion is a two-step flow: OnDelete checks whether the phase is
 * in use and selects it, then OnConfirmDelete deletes that selected phase. IsBlurLayerVisible,
 * IsEditMode and IsDeleteConfirmationVisible are the flags that open and close these overlays.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using BradeRio;
using ValneviaWpfUtilities.Services;
using DrataRa;
using DrataRa.Enums;
using DrataRa.Helper.Utilities;
using DrataRa.Properties;
using DrataRa.Services.Oximetry.Interfaces;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using SimpleCommand = ValneviaWpfUtilities.SimpleCommand;

namespace DrataRa.ViewModels.OximetryExam.Results;

public class EditCustomPhasesViewModel : DesertViewModel
{
    /// <summary>
    /// Chooses create versus update in SavePhaseAsync. OnCreateNewPhase sets it; OnEditPhase and
    /// ResetEditSection clear it.
    /// </summary>
    private bool _isNewPhase;

    private readonly IOxiPhasesService _oxiPhasesService;

    private ObservableCollection<OxiPhase> _allOxiPhases;
    private ObservableCollection<OxiPhase> _customPhases;

    private OxiPhase? _selectedPhase;
    private string? _description;
    private string? _editionTitleText;
    private string? _saveButtonText;
    /// <summary>
    /// Blue is also the colour restored for a new phase and on reset, so the form always starts
    /// from the same colour.
    /// </summary>
    private Color? _selectedColor = Colors.Blue;
    private bool _existingPhaseIsSelected;
    private bool _isEditMode;
    private bool _isBlurLayerVisible;
    private bool _isDeleteConfirmationVisible;

    public EditCustomPhasesViewModel()
    {
        CustomPhases = new ObservableCollection<OxiPhase>();
        AllOxiPhases = new ObservableCollection<OxiPhase>();
        _oxiPhasesService = DrataRaDependencyInjector.Instance.Resolve<IOxiPhasesService>();
        // Loading is queued on the dispatcher, so it runs after the constructor returns. The
        // collections above are created first, so the refresh never finds them null.
        Application.Current.Dispatcher.BeginInvoke(async () => await LoadCustomPhasesAsync());
    }

    #region Properties
    public ObservableCollection<OxiPhase> AllOxiPhases
    {
        get => _allOxiPhases;
        set => ChangeProperty(ref _allOxiPhases, value);
    }

    public ObservableCollection<OxiPhase> CustomPhases
    {
        get => _customPhases;
        set => ChangeProperty(ref _customPhases, value);
    }

    public OxiPhase? SelectedPhase
    {
        get => _selectedPhase;
        set => ChangeProperty(ref _selectedPhase, value);
    }

    public string? Description
    {
        get => _description;
        set => ChangeProperty(ref _description, value);
    }

    public string? EditionTitleText
    {
        get => _editionTitleText;
        set => ChangeProperty(ref _editionTitleText, value);
    }

    public string? SaveButtonText
    {
        get => _saveButtonText;
        set => ChangeProperty(ref _saveButtonText, value);
    }

    public Color? SelectedColor
    {
        get => _selectedColor;
        set => ChangeProperty(ref _selectedColor, value);
    }

    public bool ExistingPhaseIsSelected
    {
        get => _existingPhaseIsSelected;
        set => ChangeProperty(ref _existingPhaseIsSelected, value);
    }

    public bool IsEditMode
    {
        get => _isEditMode;
        set => ChangeProperty(ref _isEditMode, value);
    }

    public bool IsBlurLayerVisible
    {
        get => _isBlurLayerVisible;
        set => ChangeProperty(ref _isBlurLayerVisible, value);
    }

    public bool IsDeleteConfirmationVisible
    {
        get => _isDeleteConfirmationVisible;
        set => ChangeProperty(ref _isDeleteConfirmationVisible, value);
    }

    #endregion

    #region Commands
    /// <summary>
    /// Each command property builds a new instance on every read. Delete and EditPhase receive the
    /// clicked phase as their parameter.
    /// </summary>
    public SimpleCommand SaveCommand => new(OnSave);
    public SimpleCommand CancelCommand => new(OnCancel);
    public RelayCommand DeleteCommand => new(OnDelete);
    public RelayCommand EditPhaseCommand => new(OnEditPhase);
    public SimpleCommand CreateNewPhase => new(OnCreateNewPhase);
    public SimpleCommand ConfirmDeleteCommand => new(OnConfirmDelete);
    public SimpleCommand CancelDeleteCommand => new(OnCancelDelete);
    #endregion

    #region Data Loading and Management
    private async Task LoadCustomPhasesAsync()
    {
        try
        {
            // The two queries run one after the other. If either throws, both collections keep
            // their previous contents.
            List<OxiPhase> allPhases = await _oxiPhasesService.GetAllAsync();
            List<OxiPhase> customPhases = await _oxiPhasesService.GetCustomPhasesAsync();

            if (CustomPhases != null && AllOxiPhases != null)
            {
                // Refreshing in place keeps the same collection instances, so existing bindings
                // see the new items without a property change.
                RefreshCollection(CustomPhases, customPhases);
                RefreshCollection(AllOxiPhases, allPhases);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show($"{AppResources4.ErrorLoadingCustomPhases} : {ex.Message}", null, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private static void RefreshCollection<T>(ObservableCollection<T> collection, IEnumerable<T> newItems)
    {
        // Clear raises one reset notification, then each Add raises one add notification. An empty
        // source leaves the collection empty.
        collection.Clear();
        foreach (var item in newItems)
        {
            collection.Add(item);
        }
    }

    #endregion

    #region Command Handlers
    private void OnEditPhase(object parameter)
    {
        // A parameter that is not a phase falls back to the phase already selected. With none
        // selected, nothing changes.
        if (parameter is OxiPhase phase)
            SelectedPhase = phase;

        if (SelectedPhase != null)
        {
            _isNewPhase = false;
            Description = SelectedPhase.Description;
            // Stored colours are hex strings, converted here for the colour picker. Saving
            // converts them back with ColorToString.
            SelectedColor = ColorsUtility.HexToRgbColor(SelectedPhase.Color);
            EditionTitleText = AppResources4.Modifying + ": " + SelectedPhase.Description;
            SaveButtonText = AppResources.Save;
            ExistingPhaseIsSelected = true;
            IsBlurLayerVisible = true;
            IsEditMode = true;
        }
    }

    private void OnCreateNewPhase()
    {
        _isNewPhase = true;
        SelectedPhase = null;
        Description = string.Empty;
        SelectedColor = Colors.Blue;
        ExistingPhaseIsSelected = false;
        EditionTitleText = AppResources4.CustomPhaseCreation;
        SaveButtonText = AppResources.Create;
        IsBlurLayerVisible = true;
        IsEditMode = true;
    }

    private void OnSave()
    {
        // The command returns at once. The save runs later as an async callback on the dispatcher
        // thread, where the bound properties below are read.
        Application.Current.Dispatcher.BeginInvoke(async () =>
        {
            if (!ValidateInput())
                return;

            // Description is non-blank here after ValidateInput, so trimming gives the text that
            // is stored, e.g. "  Rest  " becomes "Rest".
            string? description = Description?.Trim();
            // ValidateInput has already rejected a null colour; the pattern unwraps the nullable
            // Color into a value.
            if (SelectedColor is { } selectedColor)
            {
                var colorString = ColorsUtility.ColorToString(selectedColor);

                if (description != null && !ValidateUniqueness(description, colorString))
                    return;

                try
                {
                    var phaseId = await SavePhaseAsync(description, colorString);
                    // A failed save keeps the form open; SavePhaseAsync has already shown the
                    // reason.
                    if (phaseId <= 0)
                        return;

                    // The reload comes before the form closes, so AllOxiPhases includes the saved
                    // phase for the next uniqueness check.
                    await LoadCustomPhasesAsync();

                    IsBlurLayerVisible = false;
                    IsEditMode = false;
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"{AppResources4.ErrorSavingCustomPhase} : {ex.Message}", null, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        });
    }

    private bool ValidateInput()
    {
        // A description of only whitespace counts as empty.
        if (string.IsNullOrWhiteSpace(Description) || SelectedColor == null)
        {
            MessageBox.Show(AppResources4.ChooseDescriptionAndColorFirst ?? "", null, MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
        }
        return true;
    }

    private bool ValidateUniqueness(string description, string color)
    {
        // For a new phase SelectedPhase is null, which gives 0, so every phase with a non-zero Id
        // is checked. When editing, the phase's own record is skipped, so saving it unchanged
        // passes.
        int editingPhaseId = SelectedPhase?.Id ?? 0;

        if (AllOxiPhases is not null)
        {
            // The check covers all phases, not only custom ones, and ignores case: "rest" clashes
            // with an existing "Rest". Description is checked before colour, so only the first
            // clash is reported.
            if (AllOxiPhases.Any(p => p.Id != editingPhaseId && p.Description.Equals(description, StringComparison.OrdinalIgnoreCase)))
            {
                MessageBox.Show(AppResources4.DescriptionAlreadyExists??"", null, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // Colours are compared as the strings from ColorToString, ignoring case, against each
            // stored Color.
            if (AllOxiPhases.Any(p => p.Id != editingPhaseId && p.Color.Equals(color, StringComparison.OrdinalIgnoreCase)))
            {
                MessageBox.Show(AppResources4.ColorAlreadyExists ?? "", null, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
        }

        return true;
    }

    private async Task<int> SavePhaseAsync(string description, string color)
    {
        if (_isNewPhase)
        {
            var phaseId = await _oxiPhasesService.CreateCustomPhaseAsync(description, color);
            // A non-positive id means creation failed. It is returned unchanged so that OnSave
            // stops.
            if (phaseId <= 0)
            {
                MessageBox.Show(AppResources4.CustomPhaseCreationFailed ?? "", null, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return phaseId;
        }
        else if (SelectedPhase != null)
        {
            var phaseUpdated = await _oxiPhasesService.UpdateCustomPhaseAsync(SelectedPhase.Id, description, color);
            if (phaseUpdated)
            {
                // After a successful update, listeners are notified through CustomPhaseChanged,
                // and the existing Id is returned as the positive success value.
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.CustomPhaseChanged, null);
                return SelectedPhase.Id;
            }
            else
            {
                MessageBox.Show(AppResources4.CustomPhaseUpdateFailed ?? "", null, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        // 0 covers both a failed update and editing with no phase selected.
        return 0;
    }

    private void OnCancel()
    {
        ResetEditSection();
        IsBlurLayerVisible = false;
        IsEditMode = false;
    }

    private void OnDelete(object parameter)
    {
        Application.Current.Dispatcher.BeginInvoke(async () =>
        {
            // The phase selected here is what OnConfirmDelete later deletes, so the selection must
            // stay set while the confirmation is open.
            if (parameter is OxiPhase phase)
                SelectedPhase = phase;

            if (SelectedPhase == null)
                return;

            // A phase used by any trial cannot be deleted; this check happens before the user is
            // asked to confirm.
            bool isPhaseInUse = await _oxiPhasesService.IsPhaseInUseAsync(SelectedPhase.Id);
            if (isPhaseInUse)
            {
                MessageBox.Show(AppResources4.CustomPhaseExistsInTrial ?? "", null, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            IsDeleteConfirmationVisible = true;
            IsBlurLayerVisible = true;
        });
    }

    private void OnConfirmDelete()
    {
        Application.Current.Dispatcher.BeginInvoke(async () =>
        {
            if (SelectedPhase == null)
                return;

            try
            {
                var result = await _oxiPhasesService.DeleteCustomPhaseAsync(SelectedPhase.Id);
                if (result)
                {
                    // The selection is cleared before reloading, so the deleted phase does not
                    // stay selected.
                    SelectedPhase = null;
                    await LoadCustomPhasesAsync();
                }
                else
                {
                    MessageBox.Show(AppResources4.CustomPhaseDeletionFailed ?? "", null, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (InvalidOperationException ex)
            {
                // An InvalidOperationException from the service is shown with its own message as a
                // warning. Any other exception is reported as a deletion failure.
                MessageBox.Show(ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"{AppResources4.CustomPhaseDeletionFailed} : {ex.Message}", null, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs for every outcome past the null check, closing the confirmation even when
                // deletion failed.
                IsDeleteConfirmationVisible = false;
                IsBlurLayerVisible = false;
            }
        });
    }

    private void OnCancelDelete()
    {
        // Only the overlays close; SelectedPhase stays as OnDelete set it.
        IsDeleteConfirmationVisible = false;
        IsBlurLayerVisible = false;
    }
    #endregion

    #region Helper Methods
    private void ResetEditSection()
    {
        // Leaves the title, button text and overlay flags alone; callers hide the overlays
        // themselves.
        _isNewPhase = false;
        SelectedPhase = null;
        Description = string.Empty;
        SelectedColor = Colors.Blue;
        ExistingPhaseIsSelected = false;
    }
    #endregion
}
