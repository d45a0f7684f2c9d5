/*
 * Manages the worklist popup. It loads the non-deleted worklists through a unit of work and
 * filters them by search text. The user checks one worklist, or creates, renames or soft-deletes
 * entries. Nested dialogs are counted in _windowsDepth, which each opening raises and ClosePopup
 * lowers. Confirm runs the EditType action only at depth 1. At depth 0, ClosePopup publishes the
 * checked worklist id and closes the whole popup. The checked id is kept separately, so it
 * survives list reloads.
 */
using SyviVia.Interfaces;
using SyviVia.Interfaces.UnitOfWork;
using BradeRio;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DrataRa.Enums;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Views;
using SymeTro.Utility;
using SyviVia.Model;

namespace DrataRa.ViewModels;

public class WorkListManagementPopupViewModel : DesertViewModel
{
    #region Fields
    /// <summary>
    /// Number of nested dialogs open over the list: 0 is the bare list, 1 is a create, rename or
    /// delete dialog, and 2 adds the risks step.
    /// </summary>
    private int _windowsDepth;
    /// <summary>
    /// Id of the checked worklist; LoadItems uses it to restore the check after each reload. It is
    /// 0 until something is checked.
    /// </summary>
    private int _checkedId;
    private ObservableCollection<ElementsManagementListElementViewModel> _objectList = new ObservableCollection<ElementsManagementListElementViewModel>();
    /// <summary>
    /// Selects which persistence action Confirm runs at depth 1.
    /// </summary>
    private EditType _editType;
    private bool _isDeletionPopupVisible;
    private bool _isCreationPopupVisible;
    private bool _isBcAgentRisksPopupVisible;
    private bool _hasAcceptedRisks;
    private bool _isBlurLayerVisible;
    private int _blurRadius = 0;
    private ElementsManagementListElementViewModel _selectedItem;
    private string _newAddItem;
    private Action<string> _searchCallback;
    #endregion

    #region Constructors
    /// <summary>
    /// The load starts without being awaited, so IsLoading stays true until it finishes. If there
    /// is no main window the load never starts, and IsLoading stays true.
    /// </summary>
    public WorkListManagementPopupViewModel()
    {
        InitializePopup();
    }
    #endregion

    #region Properties
    public string FullName { get; } = string.Empty;

    public string ConfirmButtonText { get; } = AppResources.Confirmation;

    public bool IsOverlayPopupVisible { get; } = true;

    public string OverlayTitle { get; } = AppResources2.Worklist;

    public string OverlaySearchPlacehoder { get; } = AppResources4.WorkListSearch;

    public string CreateNewListItemButtonText { get; } = AppResources4.AddWorkList;

    public string DeletionConfirmMessageText { get; } = AppResources4.ConfirmWorklistDeletion;

    public string RenameContextMessageText { get; } = AppResources.Modify;

    public string DeleteContextMessageText { get; } = AppResources.Delete;

    /// <summary>
    /// The setter also raises CreationConfirmMessageText, because that text is derived from this
    /// value.
    /// </summary>
    private EditType EditType
    {
        get => _editType;
        set
        {
            _editType = value;
            NotifyPropertyChanged(nameof(CreationConfirmMessageText));
        }
    }

    private bool _isLoading = true;
    public bool IsLoading
    {
        get => _isLoading;
        private set => ChangeProperty(ref _isLoading, value);
    }

    private bool _isConfirmEnabled = true;
    public bool IsConfirmEnabled
    {
        get => _isConfirmEnabled;
        set => ChangeProperty(ref _isConfirmEnabled, value);
    }

    private bool _isRenameVisible;
    public bool IsRenameVisible
    {
        get => _isRenameVisible;
        set => ChangeProperty(ref _isRenameVisible, value);
    }

    public bool IsMultiPatientManager { get; }

    public bool IsDeletionPopupVisible
    {
        get => _isDeletionPopupVisible;
        private set => ChangeProperty(ref _isDeletionPopupVisible, value);
    }

    public bool IsCreationPopupVisible
    {
        get => _isCreationPopupVisible;
        private set => ChangeProperty(ref _isCreationPopupVisible, value);
    }

    public bool IsBcAgentRisksPopupVisible
    {
        get => _isBcAgentRisksPopupVisible;
        private set => ChangeProperty(ref _isBcAgentRisksPopupVisible, value);
    }

    public bool HasAcceptedRisks
    {
        get => _hasAcceptedRisks;
        set
        {
            ChangeProperty(ref _hasAcceptedRisks, value);
            // Confirm follows the risk checkbox: ticking it enables confirm, clearing it disables
            // confirm.
            IsConfirmEnabled = value;
        }
    }

    public bool IsBlurLayerVisible
    {
        get => _isBlurLayerVisible;
        set => ChangeProperty(ref _isBlurLayerVisible, value);
    }

    public int BlurRadius
    {
        get => _blurRadius;
        set => ChangeProperty(ref _blurRadius, value);
    }

    /// <summary>
    /// New shows the creation prompt; Edit and Delete both show the edit prompt.
    /// </summary>
    public string CreationConfirmMessageText => EditType == EditType.New
        ? AppResources4.ConfirmNewWorkListCreate
        : AppResources4.ConfirmWorklistEdit;

    public ElementsManagementListElementViewModel SelectedItem
    {
        get => _selectedItem;
        set => ChangeProperty(ref _selectedItem, value);
    }

    public ObservableCollection<ElementsManagementListElementViewModel> ObjectList
    {
        get { return _objectList; }
        set { ChangeProperty(ref _objectList, value); }
    }

    public string NewAddItem
    {
        get { return _newAddItem; }
        set { ChangeProperty(ref _newAddItem, value); }
    }

    public SimpleCommand ConfirmCommand => new SimpleCommand(Confirm);

    public SimpleCommand CancelCommand => new SimpleCommand(() =>
    {
        ClosePopup();
    });

    public SimpleCommand CreateNewCommand => new SimpleCommand(OpenCreationPopup);

    public SimpleCommand DeleteItem => new SimpleCommand(DeleteItemPopup);

    public SimpleCommand RenameItem => new SimpleCommand(RenameItemPopup);

    public Action<string> SearchCallback
    {
        // With no callback assigned, FilterObjectList is stored and returned, so search text
        // reloads the list by default.
        get => _searchCallback ?? (_searchCallback = FilterObjectList);
        set => ChangeProperty(ref _searchCallback, value);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Without a selection it only warns. Otherwise it opens the delete dialog with the selected
    /// name prefilled, which raises the depth to 1.
    /// </summary>
    private void DeleteItemPopup()
    {
        if (SelectedItem == null)
        {
            ValneviaMessageBox.Instance.ShowWarningMessage(AppResources.NoItemSelected);
        }
        else
        {
            EditType = EditType.Delete;
            NewAddItem = SelectedItem.Description;
            FinalizePopupOpening();
            IsDeletionPopupVisible = true;
        }
    }

    /// <summary>
    /// Same flow as delete, except it opens the creation dialog in Edit mode so the user can change
    /// the prefilled name.
    /// </summary>
    private void RenameItemPopup()
    {
        if (SelectedItem == null)
        {
            ValneviaMessageBox.Instance.ShowWarningMessage(AppResources.NoItemSelected);
            return;
        }

        EditType = EditType.Edit;
        NewAddItem = SelectedItem?.Description;
        FinalizePopupOpening();
        IsCreationPopupVisible = true;
    }

    /// <summary>
    /// Rejects empty text, renames the selected worklist in memory, saves it, and reloads the list
    /// only if the save succeeds. A failed save leaves the dialog open because false is returned.
    /// </summary>
    private async Task<bool> UpdateItem()
    {
        if (string.IsNullOrEmpty(NewAddItem))
        {
            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources1.NullValueNotAllowed);
            return false;
        }

        Worklist entity = SelectedItem?.Model as Worklist;
        if (entity != null)
        {
            entity.Name = NewAddItem;
        }

        using IUnitOfWork unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IUnitOfWork>();
        SaveActionResult queryResult = await unitOfWork.SaveEntity(entity);
        bool success = queryResult.IsSuccessful;
        if (success)
        {
            await LoadItems();
        }
        else
        {
            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.SaveError);
        }

        return success;
    }

    /// <summary>
    /// Soft-deletes the selected worklist. On success the item is removed from the loaded list
    /// directly instead of reloading.
    /// </summary>
    private async Task<bool> DeleteSelectedItem()
    {
        if (SelectedItem == null)
        {
            return false;
        }

        using IBcAgentUnitOfWork unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IBcAgentUnitOfWork>();
        SaveActionResult queryResult = await unitOfWork.SoftDelete(SelectedItem.Model as Worklist, true);
        bool success = queryResult.IsSuccessful;
        if (success)
        {
            ObjectList?.Remove(SelectedItem);
        }
        else
        {
            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.SaveError);
        }

        return success;
    }

    /// <summary>
    /// Runs the same validation as insertion, then disables confirm until HasAcceptedRisks is set
    /// and opens one more dialog level.
    /// </summary>
    private async Task<bool> OpenRisksPopup()
    {
        bool greenLight = await IsValidForInserting();
        if (!greenLight)
        {
            return false;
        }

        IsConfirmEnabled = false;

        FinalizePopupOpening();
        return true;
    }

    /// <summary>
    /// Validates the name first, then saves a user-created worklist. On success it reloads and
    /// checks the new entry by the id the save returns.
    /// </summary>
    private async Task<bool> SaveNewItem()
    {
        bool success = false;
        bool greenLight = await IsValidForInserting();
        if (!greenLight)
        {
            return success;
        }

        Worklist worklist = new Worklist
        {
            Name = NewAddItem,
            Origin = WorklistOrigin.CREATED_BY_USER,
        };

        using IUnitOfWork unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IUnitOfWork>();
        SaveActionResult queryResult = await unitOfWork.SaveEntity(worklist);
        success = queryResult.IsSuccessful;
        if (success)
        {
            await LoadItems();
            // The reload must come first so that the new entity is already in ObjectList when
            // CheckCommand looks it up by id.
            CheckCommand(queryResult.EntityId);
        }
        else
        {
            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.SaveError);
        }

        return success;
    }

    private async Task<bool> IsValidForInserting()
    {
        // The trim is written back to NewAddItem, so the saved name has no surrounding spaces.
        NewAddItem = NewAddItem?.Trim();
        if (string.IsNullOrEmpty(NewAddItem))
        {
            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources1.NullValueNotAllowed);
            return false;
        }

        using var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IUnitOfWork>();
        List<Worklist> WorklistElements = await unitOfWork.GetAll<Worklist>();

        // Names are compared trimmed and lower-cased, so "Ward A " collides with "ward a". The
        // fetched list is not filtered by Deleted here, and a null result counts as no duplicate.
        if (WorklistElements == null || !WorklistElements.Exists(w => w.Name.Trim().ToLower() == NewAddItem.Trim().ToLower()))
        {
            return true;
        }

        ValneviaMessageBox.Instance.ShowErrorMessage(NewAddItem + ": " + AppResources4.AlreadyExistingWorklist);

        return false;
    }

    /// <summary>
    /// Does nothing without a main window. A wait cursor is shown during the work.
    /// </summary>
    private async Task Confirm()
    {
        if (Application.Current.MainWindow == null)
        {
            return;
        }

        bool success = true;
        Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Wait;
        if (_windowsDepth == 1)
        {
            // At any depth other than 1, success stays true and ClosePopup alone decides what
            // happens.
            success = EditType switch
            {
                EditType.New => await SaveNewItem(),
                EditType.Edit => await UpdateItem(),
                EditType.Delete => await DeleteSelectedItem(),
                _ => throw new ArgumentOutOfRangeException(nameof(EditType)),
            };
        }

        Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;
        if (success)
        {
            // The dialog is closed only after a successful action, so a failed save or a rejected
            // name keeps it open for correction.
            ClosePopup(true);
        }
    }

    private void OpenCreationPopup()
    {
        EditType = EditType.New;
        // The name box is cleared so that text from a previous rename or delete does not carry
        // over.
        NewAddItem = "";
        IsCreationPopupVisible = true;
        FinalizePopupOpening();
    }

    /// <summary>
    /// Every dialog opening goes through here, so the blur layer and the depth counter stay in
    /// step.
    /// </summary>
    private void FinalizePopupOpening()
    {
        IsBlurLayerVisible = true;
        _windowsDepth++;
    }

    private void ClosePopup(bool confirmPressed = false)
    {
        if (_windowsDepth == 0)
        {
            if (confirmPressed)
            {
                // The first checked entry is the one taken; nothing is published if none is
                // checked.
                var item = ObjectList?.FirstOrDefault(item => item.IsChecked);
                if (item == null)
                {
                    ValneviaMessageBox.Instance.ShowWarningMessage(AppResources4.SelectAWorklistToProceed);
                    return;
                }
                else
                {
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.WorklistChanged, item.Model.Id);
                }
            }
            PopupUtility.ClosePopup(false);
        }
        else if (_windowsDepth == 2)
        {
            if (confirmPressed)
            {
                // At depth 2 the first confirm only reveals the risks dialog; a second confirm, or
                // a cancel, closes both levels.
                if (!IsBcAgentRisksPopupVisible)
                {
                    IsBcAgentRisksPopupVisible = true;
                    return;
                }
            }

            IsDeletionPopupVisible = false;
            IsCreationPopupVisible = false;
            IsBcAgentRisksPopupVisible = false;
            IsBlurLayerVisible = false;
            // Resetting the acceptance also re-disables confirm, so it is explicitly re-enabled on
            // the next line.
            HasAcceptedRisks = false;
            IsConfirmEnabled = true;
            _windowsDepth -= 2;
        }
        else
        {
            // Covers depth 1. Only the single dialog and the blur are hidden.
            IsDeletionPopupVisible = false;
            IsCreationPopupVisible = false;
            IsBlurLayerVisible = false;
            _windowsDepth--;
        }
    }

    /// <summary>
    /// Runs as the search callback. Each change of the search text triggers a fresh database load
    /// with that filter.
    /// </summary>
    private async void FilterObjectList(string searchingString)
    {
        if (ObjectList == null)
        {
            return;
        }

        await LoadItems(searchingString);
    }

    private async void InitializePopup()
    {
        if (Application.Current.MainWindow == null)
        {
            return;
        }

        Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Wait;
        await LoadItems();
        Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;
        IsLoading = false;
    }

    /// <summary>
    /// Fetches all worklists and replaces ObjectList with a new collection. It keeps entries that
    /// are not deleted and whose name contains the filter, ignoring case, sorted by name. An empty
    /// filter matches every name because Contains("") is true.
    /// </summary>
    private async Task LoadItems(string filter = "")
    {
        using IUnitOfWork unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IUnitOfWork>();
        List<Worklist> items = await unitOfWork.GetAll<Worklist>();

        // The old collection is emptied before it is replaced, so anything still bound to the old
        // instance shows nothing.
        ObjectList?.Clear();
        ObjectList = new ObservableCollection<ElementsManagementListElementViewModel>();

        items.Where(item =>
            !item.Deleted
            && item.Name.Contains(filter, StringComparison.OrdinalIgnoreCase))
            .OrderBy(item => item.Name).ToList()
            .ForEach(item =>
            {
                ObjectList.Add(new ElementsManagementListElementViewModel
                {
                    Model = item,
                    IsChecked = item.Id == _checkedId,
                    Description = item.Name,
                    CheckCommand = new RelayCommand(CheckCommand)
                });
            });

        // Rename is offered only when at least one worklist is shown.
        IsRenameVisible = ObjectList.Count > 0;
    }

    /// <summary>
    /// The parameter is unboxed as an int id. All entries are unchecked, then only the entry with
    /// that id is checked. An id that is not in the current list still becomes _checkedId, so it is
    /// checked again if it appears after a later reload.
    /// </summary>
    private void CheckCommand(object param)
    {
        _checkedId = (int)param;
        ObjectList.ForEach(item => item.IsChecked = false);
        var item = ObjectList?.SingleOrDefault(item => item.Model.Id == _checkedId);
        if (item != null)
        {
            item.IsChecked = true;
        }
    }
    #endregion
}
