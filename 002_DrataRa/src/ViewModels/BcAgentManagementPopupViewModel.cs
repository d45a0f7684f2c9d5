/*
 * A popup view model for choosing a bronchial-challenge agent from a searchable list, and for
 * creating, renaming or soft-deleting agents, with each change stored through an
 * IBcAgentUnitOfWork resolved per operation. Nested dialogs are tracked by _windowsDepth: 0 is the
 * list, 1 is the create, rename or delete dialog, and 2 is the risks dialog that a new agent must
 * pass before it is saved. Confirm runs the action for the current depth and EditType, and
 * ClosePopup then steps the depth back down. Confirming at depth 0 publishes the checked agent,
 * together with the two unit ids from the constructor, as a SelectedBcAgentChanged event.
 */
using System;
using System.Collections.ObjectModel;
using SyviVia.Interfaces.UnitOfWork;
using SyviVia.Model;
using BradeRio;
using DrataRa.Enums;
using DrataRa.Services;
using DrataRa.Views;
using System.Threading.Tasks;
using DrataRa.ViewModels.SpirometryExams.Results.Elements.Parameters;
using System.Linq;
using AppResources = DrataRa.Properties.AppResources;
using AppResources4 = DrataRa.Properties.AppResources4;
using System.Collections.Generic;
using AppResources1 = DrataRa.Properties.AppResources1;
using SymeTro.Utility;

namespace DrataRa.ViewModels
{
    public class BcAgentManagementPopupViewModel : DesertViewModel
    {
        //==============================================================================================================
        #region ReadOnly fields

        readonly int? _alreadyUsedDosageMeasureUnit;
        /// <summary>
        /// Both unit ids are stored only so they can be forwarded unchanged inside
        /// SelectedBcAgentParam when the list selection is confirmed.
        /// </summary>
        readonly int? _alreadyUsedConcentrationMeasureUnit;

        #endregion ReadOnly fields //==================================================================================

        //==============================================================================================================
        #region Private fields

        int _windowsDepth;
        /// <summary>
        /// Id of the checked agent. It outlives LoadItems, so a reload or a search filter keeps the
        /// same row checked whenever that row is still listed.
        /// </summary>
        int _checkedId;
        /// <summary>
        /// Incremented by each LoadItems call so that a load can tell whether a newer one started
        /// while it was awaiting the database.
        /// </summary>
        int _loadVersion;

        #endregion Private fields //===================================================================================

        //==============================================================================================================
        #region public getter properties

        public string FullName { get; } = string.Empty;
        public string ConfirmButtonText { get; } = AppResources.Confirmation;

        public bool IsOverlayPopupVisible { get; } = true;

        public string OverlayTitle { get; } = AppResources4.BcAgents;
        public string OverlaySearchPlacehoder { get; } = AppResources4.BcAgentSearch;

        public string CreateNewListItemButtonText { get; } = AppResources4.AddBcAgent; 
        public string DeletionConfirmMessageText { get; } = AppResources4.ConfirmBcAgentDeletion;
        public string RenameContextMessageText { get; } = AppResources.Modify;
        public string DeleteContextMessageText { get; } = AppResources.Delete;

        public bool IsDeleteVisible { get; } = true;

        #endregion public getter properties //=========================================================================

        //==============================================================================================================
        #region Constructors
        public BcAgentManagementPopupViewModel(
            int? alreadyUsedBcAgentId,
            int? alreadyUsedDosageMeasureUnit,
            int? alreadyUsedConcentrationMeasureUnit)
        {
            _alreadyUsedDosageMeasureUnit = alreadyUsedDosageMeasureUnit;
            _alreadyUsedConcentrationMeasureUnit = alreadyUsedConcentrationMeasureUnit;

            _objectList = new ObservableCollection<ElementsManagementListElementViewModel>();
            InitializePopup(alreadyUsedBcAgentId);
        }

        //==============================================================================================================
        #endregion Constructors //=====================================================================================

        //==============================================================================================================
        #region public properties

        EditType _editType;
        /// <summary>
        /// The setter also raises a change for CreationConfirmMessageText, because that text is
        /// computed from EditType and has no backing field of its own.
        /// </summary>
        EditType EditType
        {
            get => _editType;
            set
            {
                _editType = value;
                NotifyPropertyChanged(nameof(CreationConfirmMessageText));
            }
        }

        //==============================================================================================================
        #region Observed properties
        
        bool _isLoading = true;
        /// <summary>
        /// Starts true and is cleared only at the end of InitializePopup, after the first load and
        /// the pre-check have finished.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            private set => this.ChangeProperty(ref _isLoading, value);
        }

        bool _isConfirmEnabled = true;
        public bool IsConfirmEnabled
        {
            get => _isConfirmEnabled;
            set => this.ChangeProperty(ref _isConfirmEnabled, value);
        }

        bool _isRenameVisible;
        public bool IsRenameVisible
        {
            get => _isRenameVisible;
            set => this.ChangeProperty(ref _isRenameVisible, value);
        }
        public bool IsMultiPatientManager { get; }

        bool _isDeletionPopupVisible;
        public bool IsDeletionPopupVisible
        {
            get => _isDeletionPopupVisible;
            private set => this.ChangeProperty(ref _isDeletionPopupVisible, value);
        }
        
        bool _isCreationPopupVisible;
        public bool IsCreationPopupVisible
        {
            get => _isCreationPopupVisible;
            private set => this.ChangeProperty(ref _isCreationPopupVisible, value);
        }

        bool _isBcAgentRisksPopupVisible;
        public bool IsBcAgentRisksPopupVisible
        {
            get => _isBcAgentRisksPopupVisible;
            private set => this.ChangeProperty(ref _isBcAgentRisksPopupVisible, value);
        }

        bool _hasAcceptedRisks;
        /// <summary>
        /// Confirm is enabled exactly when the risks are accepted. OpenRisksPopup disables it
        /// first, so the new agent cannot be saved until the user ticks acceptance.
        /// </summary>
        public bool HasAcceptedRisks
        {
            get => _hasAcceptedRisks;
            set
            {
                this.ChangeProperty(ref _hasAcceptedRisks, value);
                IsConfirmEnabled = value;
            }
        }

        bool _isBlurLayerVisible;
        public bool IsBlurLayerVisible
        {
            get => _isBlurLayerVisible;
            set => this.ChangeProperty(ref _isBlurLayerVisible, value);
        }
        
        int _blurRadius;
        public int BlurRadius
        {
            get => _blurRadius;
            set => this.ChangeProperty(ref _blurRadius, value);
        }

        /// <summary>
        /// The create and rename dialogs share this text; only EditType.New gives the creation
        /// wording, and Edit and Delete both get the edit wording.
        /// </summary>
        public string CreationConfirmMessageText =>
            EditType == EditType.New
                ? AppResources4.CreateNewBcAgent
                : AppResources4.ConfirmBcAgentEdit;

        ElementsManagementListElementViewModel _selectedItem;
        public ElementsManagementListElementViewModel SelectedItem
        {
            get => _selectedItem;
            set => this.ChangeProperty(ref _selectedItem, value);
        }

        ObservableCollection<ElementsManagementListElementViewModel> _objectList;
        public ObservableCollection<ElementsManagementListElementViewModel> ObjectList
        {
            get => _objectList;
            set => this.ChangeProperty(ref _objectList, value);
        }

        string _newAddItem;
        public string NewAddItem
        {
            get => _newAddItem;
            set => this.ChangeProperty(ref _newAddItem, value);
        }

        Action<string> _searchCallback;
        /// <summary>
        /// Falls back lazily to FilterObjectList when nothing has been assigned, so each search
        /// string from the view triggers a filtered reload.
        /// </summary>
        public Action<string> SearchCallback
        {
            get => _searchCallback ?? (_searchCallback = FilterObjectList);
            set => this.ChangeProperty(ref _searchCallback, value);
        }

        #endregion Observed properties

        //==============================================================================================================
        #region Commands

        public SimpleCommand ConfirmCommand => new SimpleCommand(Confirm);
        public SimpleCommand CancelCommand => new SimpleCommand(() => ClosePopup());
        public SimpleCommand CreateNewCommand => new SimpleCommand(OpenCreationPopup);
        public SimpleCommand DeleteItem => new SimpleCommand(DeleteItemPopup);
        public SimpleCommand RenameItem => new SimpleCommand(RenameItemPopup);
        #endregion Commands

        #endregion public properties //================================================================================

        //==============================================================================================================
        #region Commands
        async Task DeleteItemPopup()
        {
            // Selection and methacholine checks come before the database query, so no query is
            // made when nothing is selected or the agent is immutable.
            if (SelectedItemIsNullOrMethacholine(SelectedItem))
            {
                return;
            }

            // An agent already referenced elsewhere cannot be deleted; the dialog is not opened in
            // that case and the depth stays unchanged.
            if (!await IsPossibleToDeleteTheItemAsync())
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.BcAgentAlreadUsedImpossibleDelete);
                return;
            }

            // NewAddItem is reused here to show the agent's name in the deletion confirmation.
            EditType = EditType.Delete;
            NewAddItem = SelectedItem?.Description;
            FinalizePopupOpening();
            IsDeletionPopupVisible = true;
        }
        /// <summary>
        /// Opens the shared creation dialog at depth 1 in Edit mode, prefilled with the current
        /// name; Confirm then routes it to UpdateItem.
        /// </summary>
        void RenameItemPopup()
        {
            if (SelectedItemIsNullOrMethacholine(SelectedItem))
            {
                return;
            }

            EditType = EditType.Edit;
            NewAddItem = SelectedItem?.Description;
            FinalizePopupOpening();
            IsCreationPopupVisible = true;
        }
        #endregion Commands

        //==============================================================================================================
        #region database operations
        async Task<bool> IsPossibleToDeleteTheItemAsync()
        {
            // Returns true only when the unit of work reports the selected agent is unused.
            using var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IBcAgentUnitOfWork>();
            return !(await unitOfWork.IsUsedBcAgentByIdAsync((SelectedItem.Model as BcAgent).Id));
        }
        /// <summary>
        /// Renames the selected agent in place and saves it. Returns true only on a successful
        /// save, which lets Confirm close the dialog.
        /// </summary>
        async Task<bool> UpdateItem()
        {
            NewAddItem = NewAddItem?.Trim();
            if (string.IsNullOrEmpty(NewAddItem))
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources1.NullValueNotAllowed);
                return false;
            }

            var updateTarget = SelectedItem?.Model as BcAgent;

            BcAgent existing;
            using (var lookupUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IBcAgentUnitOfWork>())
            {
                existing = await lookupUnitOfWork.GetByDescriptionAsync(NewAddItem);
            }

            // The name may match only the agent being edited. For example, renaming agent 5 to a
            // name held by agent 7 is rejected, but agent 5 keeping its own name is allowed.
            if (existing != null && existing.Id != updateTarget?.Id)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage($"{NewAddItem}: {AppResources4.AlreadyExistingBcAgent}");
                return false;
            }

            // The old name is kept so the in-memory model can be rolled back if the save fails,
            // since the model is shared with the displayed list.
            string previousDescription = updateTarget?.Description;
            if (updateTarget != null)
            {
                updateTarget.Description = NewAddItem;
            }

            using var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IBcAgentUnitOfWork>();
            SaveActionResult queryResult = await unitOfWork.SaveEntity(updateTarget);
            
            bool result = queryResult.IsSuccessful;
            if (result)
            {
                await LoadItems();
            }
            else
            {
                // Restoring the description keeps the list consistent with the database after a
                // failed save.
                if (updateTarget != null)
                {
                    updateTarget.Description = previousDescription;
                }
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.SaveError);
            }
            return result;
        }
        /// <summary>
        /// Soft-deletes the selected agent, then removes its row from the list directly rather than
        /// reloading.
        /// </summary>
        async Task<bool> DeleteSelectedItem()
        {
            if (SelectedItem == null)
                return false;

            using var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IBcAgentUnitOfWork>();
            // The second argument to SoftDelete is passed as true.
            bool result = (await unitOfWork.SoftDelete(SelectedItem.Model as BcAgent, true)).IsSuccessful;
            if (result)
            {
                ObjectList?.Remove(SelectedItem);
            }
            else
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.SaveError);
            }

            return result;
        }
        #endregion database operations

        //==============================================================================================================
        #region Private methods
        async Task Confirm()
        {
            // Returns early, with nothing changed, when no main window exists, because the wait
            // cursor is set on that window.
            if (System.Windows.Application.Current.MainWindow == null) return;

            bool closingCondition = true;
            System.Windows.Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Wait;
            // At depth 1 the action depends on EditType. A New entry only validates and opens the
            // risks dialog; the actual insert happens later at depth 2. Any EditType other than
            // these three throws.
            if (_windowsDepth == 1)
            {
                closingCondition = EditType switch
                {
                    EditType.New => await OpenRisksPopup(),
                    EditType.Edit => await UpdateItem(),
                    EditType.Delete => await DeleteSelectedItem(),
                    _ => throw new NotImplementedException()
                };
            }
            else if (_windowsDepth == 2)
            {
                // Depth 2 is reached only through the risks dialog of a new agent, so confirming
                // here inserts it.
                closingCondition = await SaveNewItem();
            }

            System.Windows.Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;
            if (closingCondition)
            {
                ClosePopup(true);
            }

        }

        /// <summary>
        /// Starts the create flow at depth 1 with an empty name.
        /// </summary>
        void OpenCreationPopup()
        {
            EditType = EditType.New;
            NewAddItem = "";
            IsCreationPopupVisible = true;
            FinalizePopupOpening();
        }

        /// <summary>
        /// Every nested dialog opens through this method, so the depth counts the dialogs currently
        /// stacked over the list.
        /// </summary>
        void FinalizePopupOpening()
        {
            IsBlurLayerVisible = true;
            _windowsDepth++;
        }

        /// <summary>
        /// Closes the topmost level according to _windowsDepth and whether Confirm triggered the
        /// call. Cancel always comes here with confirmPressed false.
        /// </summary>
        void ClosePopup(bool confirmPressed = false)
        {
            if (_windowsDepth == 0)
            {
                if (confirmPressed)
                {
                    // Confirming the list requires a checked row; without one a warning is shown
                    // and nothing is published.
                    if (ObjectList?.FirstOrDefault(item => item.IsChecked) is not { } checkedItem)
                    {
                        ValneviaMessageBox.Instance.ShowWarningMessage(AppResources4.SelectABcAgentToProceed);
                        return;
                    }

                    var selectedBcAgent = new SelectedBcAgentParam(
                        checkedItem.Model as BcAgent,
                        _alreadyUsedDosageMeasureUnit,
                        _alreadyUsedConcentrationMeasureUnit);
                    // Listeners receive the chosen agent and the forwarded unit ids. On this
                    // confirm path the popup is not closed here, unlike Cancel below.
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SelectedBcAgentChanged, selectedBcAgent);
                }
                else
                {
                    // Cancel at depth 0 closes the whole popup without publishing anything.
                    PopupUtility.ClosePopup();
                }
            }
            else if (_windowsDepth == 2)
            {
                // Cancel at depth 2 dismisses both the creation dialog and the risks dialog at
                // once, resets risk acceptance, and returns to depth 0.
                if (!confirmPressed)
                {
                    IsDeletionPopupVisible = false;
                    IsCreationPopupVisible = false;
                    IsBcAgentRisksPopupVisible = false;
                    IsBlurLayerVisible = false;
                    HasAcceptedRisks = false;
                    IsConfirmEnabled = true;
                    _windowsDepth -= 2;
                }
                else if (!IsBcAgentRisksPopupVisible)
                {
                    // The first confirm at depth 2 comes from OpenRisksPopup, so it reveals the
                    // risks dialog instead of closing anything.
                    IsBcAgentRisksPopupVisible = true;
                }
                else
                {
                    // The second confirm at depth 2 follows a successful SaveNewItem, so every
                    // dialog closes and the depth drops from 2 to 0.
                    IsDeletionPopupVisible = false;
                    IsCreationPopupVisible = false;
                    IsBcAgentRisksPopupVisible = false;
                    IsBlurLayerVisible = false;
                    HasAcceptedRisks = false;
                    IsConfirmEnabled = true;
                    _windowsDepth -= 2;
                }
            }
            else
            {
                // Depth 1 covers rename, delete and a create that has not reached the risks
                // dialog; one level is removed.
                IsDeletionPopupVisible = false;
                IsCreationPopupVisible = false;
                IsBlurLayerVisible = false;
                _windowsDepth--;
            }
        }

        /// <summary>
        /// async void so it can serve as the Action&lt;string&gt; search callback; the reload it
        /// awaits cannot be awaited by the caller.
        /// </summary>
        async void FilterObjectList(string searchingString)
        {
            if (ObjectList == null)
            {
                return;
            }

            await LoadItems(searchingString);
        }

        /// <summary>
        /// Runs from the constructor without being awaited, so the view model is returned before
        /// loading finishes; IsLoading signals completion.
        /// </summary>
        async void InitializePopup(int? alreadyUsedBcAgentId)
        {
            // Without a main window it returns before loading, so the list stays empty and
            // IsLoading stays true.
            if (System.Windows.Application.Current.MainWindow == null)
                return;

            System.Windows.Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Wait;

            await LoadItems();

            if (alreadyUsedBcAgentId.HasValue)
            {
                _checkedId = alreadyUsedBcAgentId.Value;

                // Only the listed, non-deleted agent with that id is checked. The id is stored
                // even when no row matches.
                if (ObjectList?.SingleOrDefault(item => item.Model.Id == _checkedId) is { } targetToCheck)
                {
                    targetToCheck.IsChecked = true;
                }
            }

            System.Windows.Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;

            // IsLoading is cleared only after the pre-check, so the view never shows a loaded list
            // whose checked row has not yet been set.
            IsLoading = false;
        }
        /// <summary>
        /// Reloads all agents and rebuilds ObjectList from those that are not deleted and whose
        /// description contains the filter, ignoring case, sorted by description. The default empty
        /// filter matches every description.
        /// </summary>
        async Task LoadItems(string filter = "")
        {
            // A load stamps itself with a new version. If search loads 1 and 2 overlap and load 1
            // finishes last, it sees 1 != 2 and returns, so stale results never replace newer
            // ones.
            int version = ++_loadVersion;
            using var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IBcAgentUnitOfWork>();
            var itemsList = await unitOfWork.GetAll<BcAgent>();
            if (version != _loadVersion)
            {
                return;
            }

            ObjectList?.Clear();
            // A new collection is assigned through the property setter so that the view is
            // notified of the replaced list.
            ObjectList = new ObservableCollection<ElementsManagementListElementViewModel>();

            // IsChecked is derived from _checkedId, so the checked state survives the rebuild, and
            // every row gets a CheckCommand that routes back to this view model.
            itemsList.Where(item => !item.Deleted &&
                                    item.Description.Contains(filter, StringComparison.OrdinalIgnoreCase))
                .OrderBy(item => item.Description).ToList()
                .ForEach(item =>
                {
                    ObjectList.Add(new ElementsManagementListElementViewModel
                    {
                        Model = item,
                        IsChecked = item.Id == _checkedId,
                        Description = item.Description,
                        CheckCommand = new RelayCommand(CheckCommand)
                    });
                });

            // Rename is shown only while at least one row is listed; an empty search result hides
            // it.
            IsRenameVisible = ObjectList.Count > 0;
        }
        /// <summary>
        /// Behaves like a radio group: param is the clicked agent's id, all rows are unchecked,
        /// then only the matching row is checked. SingleOrDefault expects ids in the list to be
        /// unique.
        /// </summary>
        void CheckCommand(object param)
        {
            _checkedId = (int)param;

            ObjectList?.ForEach(item => { item.IsChecked = false; });

            if (ObjectList?.SingleOrDefault(item => item.Model.Id == _checkedId) is { } targetToCheck)
            {
                targetToCheck.IsChecked = true;
            }
        }

        /// <summary>
        /// Returns true, after telling the user why, when the item cannot be renamed or deleted:
        /// nothing is selected, or it is the methacholine agent.
        /// </summary>
        bool SelectedItemIsNullOrMethacholine(ElementsManagementListElementViewModel item)
        {
            if (item?.Model == null)
            {
                ValneviaMessageBox.Instance.ShowWarningMessage(AppResources.NoItemSelected);
                return true;
            }

            // The methacholine agent is protected from both rename and delete.
            if (item.Model is BcAgent { IsMethacoline: true })
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.BcAgentImmutable);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Validates the name and raises the depth to 2 without saving anything. Returning true
        /// makes Confirm call ClosePopup(true), which shows the risks dialog.
        /// </summary>
        async Task<bool> OpenRisksPopup()
        {
            if (!await IsValidForInserting())
            {
                return false;
            }

            // Confirm stays disabled until HasAcceptedRisks is set.
            IsConfirmEnabled = false;
            FinalizePopupOpening();
            return true;
        }

        /// <summary>
        /// Inserts the new agent after the risks are accepted, then reloads the list and checks the
        /// new row.
        /// </summary>
        async Task<bool> SaveNewItem()
        {
            bool result = false;
            if (!await IsValidForInserting())
            {
                return result;
            }

            var target = new BcAgent
            {
                Description = NewAddItem
            };

            SaveActionResult queryResult;
            using (var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IBcAgentUnitOfWork>())
            {
                queryResult = await unitOfWork.SaveEntity(target);
            }

            result = queryResult.IsSuccessful;
            if (result)
            {
                await LoadItems();
                // The id returned by the save makes the new agent the checked row in the list that
                // has just been reloaded.
                CheckCommand(queryResult.EntityId);
            }
            else
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.SaveError);
            }

            return result;
        }

        /// <summary>
        /// Trims NewAddItem in place and accepts it only when it is non-empty and no agent has that
        /// description. It runs both before the risks dialog and again just before saving.
        /// </summary>
        async Task<bool> IsValidForInserting()
        {
            NewAddItem = NewAddItem?.Trim();
            if (string.IsNullOrEmpty(NewAddItem))
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources1.NullValueNotAllowed);
                return false;
            }

            BcAgent queryResult;
            using (var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IBcAgentUnitOfWork>())
            {
                queryResult = await unitOfWork.GetByDescriptionAsync(NewAddItem);
            }

            // Any existing agent with the same description blocks the insert, including one that
            // differs only by surrounding spaces, since the name was trimmed first.
            if (queryResult == null)
            {
                return true;
            }

            ValneviaMessageBox.Instance.ShowErrorMessage($"{NewAddItem}: {AppResources4.AlreadyExistingBcAgent}");
            return false;
        }

        #endregion Private methods
    }
}
