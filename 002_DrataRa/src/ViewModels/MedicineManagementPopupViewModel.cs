/*
 * Backs a checkable list of post-step entries, with create, rename and delete sub-popups stacked
 * on top. _windowsDepth counts the open sub-popups, so Confirm and Cancel act on a sub-popup at
 * depth 1 and on the list itself at depth 0. LoadItems rebuilds ObjectList from the store after
 * every change and search, and keeps the check mark through checkedId. The EditType set when a
 * sub-popup opens decides which store operation Confirm runs and which message text is shown.
 * Confirming the list publishes the checked entry's model through AppEventsNotificationCenter.
 */
using System.Collections.ObjectModel;
using System.Windows;
using BradeRio;
using DrataRa.Enums;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Views;
using SymeTro.Utility;
using IPostStepUnitOfWork = DrataRa.Services.UnitsOfWork.IPostStepUnitOfWork;

namespace DrataRa.ViewModels
{
    public class MedicineManagementPopupViewModel : DesertViewModel
    {
        #region Fields

        /// <summary>
        /// 0 means only the list is shown. FinalizePopupOpening adds one, and ClosePopup at a
        /// nonzero depth removes one. Confirm runs a store operation only when the depth is exactly
        /// 1.
        /// </summary>
        private int _windowsDepth;

        /// <summary>
        /// Resolved once when the view model is created and shared by every query below.
        /// </summary>
        private IPostStepUnitOfWork unitOfWork { get; } = DrataRaDependencyInjector.Instance.Resolve<IPostStepUnitOfWork>();

        /// <summary>
        /// When true, confirming a selection also raises IsPopupVisibleChanged with false.
        /// </summary>
        private bool _startPostTrial;

        /// <summary>
        /// Id of the checked entry. It outlives list rebuilds, so LoadItems re-checks the same
        /// entry. Its initial value of 0 only matches an entry whose id is 0.
        /// </summary>
        private int checkedId;

        private bool isLoading = true;
        private bool isRenameVisible;
        private EditType editType;

        private bool _isDeletionPopupVisible;

        private bool _isCreationPopupVisible;

        private bool _isBcAgentRisksPopupVisible;

        private bool isBlurLayerVisible;

        private int blurRadius;

        private ElementsManagementListElementViewModel? selectedItem;

        private ObservableCollection<ElementsManagementListElementViewModel>? objectList;

        private string newAddItem;

        #endregion

        #region Properties

        public bool IsConfirmEnabled { get; } = true;
        public string FullName { get; } = string.Empty;
        public string ConfirmButtonText { get; } = AppResources.Confirmation;
        public bool IsOverlayPopupVisible { get; } = true;
        public string OverlayTitle { get; } = AppResources.Bronchodilators;
        public string OverlaySearchPlacehoder { get; } = AppResources.BronchodilatorSearch;
        public string CreateNewListItemButtonText { get; } = AppResources.AddBronchodilator;
        /// <summary>
        /// CreationConfirmMessageText is derived from this value, so a change notifies that
        /// property instead of this one.
        /// </summary>
        private EditType EditType
        {
            get { return editType; }
            set
            {
                editType = value;
                NotifyPropertyChanged(nameof(CreationConfirmMessageText));
            }
        }

        public string DeletionConfirmMessageText { get; } = AppResources.ConfirmBronchodilatorDeletion;

        public bool IsLoading
        {
            get { return isLoading; }
            private set { ChangeProperty(ref isLoading, value); }
        }
        public bool IsRenameVisible
        {
            get { return isRenameVisible; }
            set { ChangeProperty(ref isRenameVisible, value); }
        }
        public bool IsMultiPatientManager { get; }

        public bool IsDeleteVisible { get; } = true;
        public bool IsDeletionPopupVisible
        {
            get { return _isDeletionPopupVisible; }
            private set { ChangeProperty(ref _isDeletionPopupVisible, value); }
        }

        public bool IsCreationPopupVisible
        {
            get { return _isCreationPopupVisible; }
            private set { ChangeProperty(ref _isCreationPopupVisible, value); }
        }

        public bool IsBcAgentRisksPopupVisible
        {
            get { return _isBcAgentRisksPopupVisible; }
            private set { ChangeProperty(ref _isBcAgentRisksPopupVisible, value); }
        }

        public bool IsBlurLayerVisible
        {
            get => isBlurLayerVisible; set { ChangeProperty(ref isBlurLayerVisible, value); }
        }

        public int BlurRadius
        {
            get => blurRadius; set { ChangeProperty(ref blurRadius, value); }
        }
        /// <summary>
        /// New shows the create text; Edit and Delete both fall to the edit-confirmation text.
        /// </summary>
        public string CreationConfirmMessageText
        {
            get
            {
                return EditType switch
                {
                    EditType.New => AppResources.CreateNewBroncodilator,
                    _ => AppResources.ConfirmBronchodilatorEdit,
                };
            }
        }
        public string DeleteContextMessageText { get; } = AppResources.Delete;
        public string RenameContextMessageText { get; } = AppResources.Modify;

        public ElementsManagementListElementViewModel? SelectedItem
        {
            get { return selectedItem; }
            set { ChangeProperty(ref selectedItem, value); }
        }

        public ObservableCollection<ElementsManagementListElementViewModel>? ObjectList
        {
            get { return objectList; }
            set { ChangeProperty(ref objectList, value); }
        }

        public string NewAddItem
        {
            get { return newAddItem; }
            set { ChangeProperty(ref newAddItem, value); }
        }

        #endregion

        #region Commands

        public SimpleCommand ConfirmCommand => new SimpleCommand(Confirm);
        public SimpleCommand CancelCommand => new SimpleCommand(() =>
                                                                {
                                                                    ClosePopup();
                                                                });
        public SimpleCommand CreateNewCommand => new SimpleCommand(OpenCreationPopup);
        public SimpleCommand DeleteItem => new SimpleCommand(DeleteItemPopup);
        public SimpleCommand RenameItem => new SimpleCommand(RenameItemPopup);
        #endregion

        /// <summary>
        /// Deletion needs a selected entry that the store reports as unused; otherwise a message is
        /// shown and no sub-popup opens.
        /// </summary>
        private async Task DeleteItemPopup()
        {
            if (SelectedItem is null)
            {
                ValneviaMessageBox.Instance.ShowWarningMessage(AppResources.NoItemSelected);
                return;
            }
            if (await IsPossibleToDeleteTheItem() == false)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.BronchodilatorAlreadUsedImpossibleDelete);
                return;
            }
            EditType = EditType.Delete;
            NewAddItem = SelectedItem.Description;
            FinalizePopupOpening();
            IsDeletionPopupVisible = true;
        }
        /// <summary>
        /// Opens the creation sub-popup in Edit mode, prefilled with the selected entry's
        /// description.
        /// </summary>
        private void RenameItemPopup()
        {
            if (SelectedItem is null)
            {
                ValneviaMessageBox.Instance.ShowWarningMessage(AppResources.NoItemSelected);
                return;
            }
            EditType = EditType.Edit;
            NewAddItem = SelectedItem.Description;
            FinalizePopupOpening();
            IsCreationPopupVisible = true;
        }

        /// <summary>
        /// Only null or empty text is rejected; unlike SaveNewItem, the text is not trimmed and
        /// duplicates are not checked. The model's description is set before saving, and the list
        /// is reloaded only on success.
        /// </summary>
        private async Task<bool> UpdateItem()
        {
            bool result;
            if (string.IsNullOrEmpty(NewAddItem))
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources1.NullValueNotAllowed);
                return false;
            }
            else
            {
                PostStep postStep = SelectedItem.Model as PostStep;
                postStep.Description = NewAddItem;
                var queryResult = await unitOfWork.SaveEntity(postStep);
                result = queryResult.IsSuccessful;
                if (result)
                {
                    await LoadItems();
                }
                else
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.SaveError);
                }
            }
            return result;
        }

        /// <summary>
        /// Soft-deletes the entry. On success it removes the row directly instead of reloading; a
        /// later LoadItems would skip it anyway through its Deleted filter.
        /// </summary>
        private async Task<bool> DeleteSelectedItem()
        {
            var result = (await unitOfWork.SoftDelete(SelectedItem.Model as PostStep, true));
            bool worked = result.IsSuccessful;
            if (worked)
            {
                ObjectList.Remove(SelectedItem);
            }
            else
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.SaveError);
            }
            return worked;
        }

        /// <summary>
        /// Returns true when the store reports the entry's id as not in use.
        /// </summary>
        private async Task<bool> IsPossibleToDeleteTheItem()
        {
            return !await unitOfWork.IsUsedPostStepByIdAsync((SelectedItem.Model as PostStep).Id);
        }

        /// <summary>
        /// Trims the text, rejects empty input, then rejects a description equal to an existing one
        /// ignoring case, so an existing "Abc" blocks " abc ". On success it reloads the list and
        /// checks the new entry through the id returned by the save.
        /// </summary>
        private async Task<bool> SaveNewItem()
        {
            bool result = false;
            NewAddItem = NewAddItem.Trim();
            if (string.IsNullOrEmpty(NewAddItem))
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources1.NullValueNotAllowed);
                return result;
            }

            // Compares against every entry GetAll returns, without the Deleted filter that
            // LoadItems applies.
            if ((await unitOfWork.GetAll<PostStep>()).Any(p => p.Description.Equals(NewAddItem, StringComparison.OrdinalIgnoreCase)) is false)
            {
                var postStep = new PostStep { Description = NewAddItem };
                var queryResult = await unitOfWork.SaveEntity(postStep);
                result = queryResult.IsSuccessful;
                if (result)
                {
                    await LoadItems();
                    // CheckCommand casts its argument to int and needs the new id to be present in
                    // the freshly reloaded, unfiltered list.
                    CheckCommand(queryResult.EntityId!);
                }
                else
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.SaveError);
                }
            }
            else
            {
                ValneviaMessageBox.Instance.ShowErrorMessage($"{NewAddItem}: {AppResources.AlreadyExistingGroup}");
            }
            return result;
        }
        /// <summary>
        /// Shows a wait cursor during the work. At depth 1 it runs the EditType operation; at depth
        /// 0 result stays true and ClosePopup publishes the checked entry. A failed operation
        /// leaves the sub-popup open. An unexpected EditType throws inside this async void method.
        /// </summary>
        private async void Confirm()
        {
            var result = true;
            Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Wait;
            if (_windowsDepth == 1)
            {
                result = EditType switch
                {
                    EditType.New => await SaveNewItem(),
                    EditType.Edit => await UpdateItem(),
                    EditType.Delete => await DeleteSelectedItem(),
                    _ => throw new InvalidOperationException()
                };
            }
            Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;
            if (result == true)
            {
                ClosePopup(true);
            }
        }

        /// <summary>
        /// Clears the text and switches to New mode, so Confirm at depth 1 runs SaveNewItem.
        /// </summary>
        private void OpenCreationPopup()
        {
            EditType = EditType.New;
            NewAddItem = "";
            IsCreationPopupVisible = true;
            FinalizePopupOpening();
        }

        private void FinalizePopupOpening()
        {
            IsBlurLayerVisible = true;
            _windowsDepth++;
        }

        /// <summary>
        /// At depth 0, Confirm without a checked entry shows a warning and keeps the list open,
        /// while Cancel closes it without publishing. At a higher depth it hides both sub-popups
        /// and the blur layer and goes down one level.
        /// </summary>
        private void ClosePopup(bool confirmPressed = false)
        {
            if (_windowsDepth == 0)
            {
                //Selezion ho premuto conferma o annulla
                if (confirmPressed == true)
                {
                    var selectedItem = ObjectList.FirstOrDefault(item => item.IsChecked == true);
                    if (selectedItem is not null)
                    {
                        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.UpdateSelectedPostStep, selectedItem.Model);
                        if (_startPostTrial)
                            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.IsPopupVisibleChanged, false);
                    }
                    else
                    {
                        ValneviaMessageBox.Instance.ShowWarningMessage(UserMessage.SelectFirstElementFromTheList);
                        return;
                    }
                }
                PopupUtility.ClosePopup();
                return;
            }
            IsDeletionPopupVisible = false;
            IsCreationPopupVisible = false;
            IsBlurLayerVisible = false;
            _windowsDepth--;
        }
        private Action<string>? _searchCallback;
        public Action<string>? SearchCallback
        {
            // On first read it falls back to FilterObjectList, so a search works even when no
            // callback is assigned.
            get => _searchCallback ??= FilterObjectList;
            set { ChangeProperty(ref _searchCallback, value); }
        }

        /// <summary>
        /// Searches are ignored until the first load has created ObjectList; each search then
        /// reloads from the store with the text as a filter.
        /// </summary>
        private async void FilterObjectList(string searchingString)
        {
            if (ObjectList is null)
            {
                return;
            }
            await LoadItems(searchingString);
        }

        /// <summary>
        /// InitializePopup is async void, so the constructor returns before the list is loaded.
        /// </summary>
        public MedicineManagementPopupViewModel(int? postStepId, bool startPostTrial)
        {
            _startPostTrial = startPostTrial;
            InitializePopup(postStepId);
        }

        private async void InitializePopup(int? postStepId)
        {
            Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Wait;
            await LoadItems();
            if (postStepId != null)
            {
                checkedId = postStepId.Value;
                // Single requires exactly one loaded entry with this id; an id that LoadItems
                // filtered out, such as a deleted one, makes it throw.
                var selected = ObjectList.Single(item => item.Model.Id == checkedId);
                selected.IsChecked = true;
            }
            Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;
            IsLoading = false;
        }

        /// <summary>
        /// Replaces the collection with a new one through the property setter, so bindings receive
        /// the new list. It skips deleted entries and keeps descriptions that contain the filter
        /// ignoring case (an empty filter keeps all), newest CreationDate first. Each row's check
        /// command is bound to CheckCommand.
        /// </summary>
        private async Task LoadItems(string filter = "")
        {
            var list = await unitOfWork.GetAll<PostStep>();
            ObjectList = new ObservableCollection<ElementsManagementListElementViewModel>();
            list.Where(item => item.Deleted == false && item.Description.Contains(filter, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(item => item.CreationDate).ToList().ForEach(item =>
                {
                    ObjectList.Add(new ElementsManagementListElementViewModel()
                    {
                        Model = item,
                        IsChecked = item.Id == checkedId,
                        Description = item.Description,
                        CheckCommand = new RelayCommand(CheckCommand)
                    });
                });
            // Rename stays visible only while at least one row is shown, so a search with no
            // matches hides it.
            IsRenameVisible = ObjectList.Count > 0;
        }

        /// <summary>
        /// Single selection: every row is unchecked, then the row with the given id is checked. The
        /// argument must be a boxed int, and Single throws if that id is not in the current list.
        /// </summary>
        private void CheckCommand(object param)
        {
            checkedId = (int)param;
            ObjectList.ForEach(item =>
            {
                item.IsChecked = false;
            });
            ObjectList.Single(item => item.Model.Id == checkedId).IsChecked = true;
        }

    }
}
