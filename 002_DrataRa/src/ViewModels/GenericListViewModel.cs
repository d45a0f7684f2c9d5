/*
 * Backs a checklist popup of groups, symptoms or risk factors. LoadAllItems stores the full and
 * the selected model lists, LoadItems turns them into filtered, sorted, checkable list elements,
 * and CheckCommand keeps SelectedItems in step as boxes are toggled. The create and rename
 * commands open an inner popup whose prompt depends on ViewType and EditType. Confirm then hands
 * the entered name to the owner's OnAddNewItemDelegate or OnUpdateItemDelegate and merges the
 * result into the lists. _windowsDepth tracks whether an inner popup is open, so one close path
 * either hides that popup or reports the checked models through OnCloseGenericPopupDelegate.
 */
using BradeRio;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DrataRa.Enums;
using DrataRa.Properties;
using SymeTro.Utility;

namespace DrataRa.ViewModels {
    /// <summary>
    /// The lists must be loaded through the list constructor or LoadAllItems before any command
    /// runs, since RenameItemPopup, OpenCreationPopup, ClosePopup and LoadItems read their Count
    /// directly.
    /// </summary>
    public class GenericListViewModel : DesertViewModel {
        /// <summary>
        /// Called when the outermost popup closes, with whether Confirm caused the close and the
        /// models checked at that moment.
        /// </summary>
        public Action<bool, List<BaseModel>> OnCloseGenericPopupDelegate;
        /// <summary>
        /// Receives the selected model and the trimmed new name. True makes UpdateItem apply the
        /// name to the visible element and close the inner popup; false keeps it open.
        /// </summary>
        public Func<BaseModel, string, bool?> OnUpdateItemDelegate;
        /// <summary>
        /// Receives the trimmed name and returns the created model or null. Null keeps the creation
        /// popup open.
        /// </summary>
        public Func<string, BaseModel> OnAddNewItemDelegate;

        #region private members

        /// <summary>
        /// Counts inner popups open on top of the list. FinalizePopupOpening raises it and
        /// ClosePopup lowers it. Confirm edits items only at 1, and ClosePopup reports to the owner
        /// only at 0.
        /// </summary>
        private int _windowsDepth;

        /// <summary>
        /// Full set of models the list is built from. New items are appended here so that later
        /// filtering still finds them.
        /// </summary>
        private List<BaseModel> AllItems;
        /// <summary>
        /// Models currently checked, matched to list elements by Id. CheckCommand and SaveNewItem
        /// change it in place, so a non-null list passed to LoadAllItems is the same object that
        /// gets modified.
        /// </summary>
        private List<BaseModel> SelectedItems;

        /// <summary>
        /// Chooses what Confirm does at depth 1: New calls SaveNewItem, and Edit calls UpdateItem.
        /// </summary>
        private EditType editType;

        /// <summary>
        /// Selects the create and rename prompt texts. Values other than the three handled ones
        /// leave the previous prompt in place.
        /// </summary>
        public ViewTypes ViewType;

        private bool _isOverlayPopupVisible = true;
        private bool _isDeletionPopupVisible;
        private bool _isCreationPopupVisible;

        private bool isLoading;
        private bool isBlurLayerVisible;
        private int blurRadius;
        private bool isRenameVisible;

        private bool _isBcAgentRisksPopupVisible;
        private string overlayTitle = "Overlay Title";
        private string fullName;
        private string overlaySearchPlaceholder;
        private string createNewListItemButtonText;
        private string confirmButtonText = AppResources.Confirmation;

        private string deletionConfirmMessageText;
        private string creationConfirmationMessageText;

        private string renameContextMessageText;
        private string deleteContextMessageText;

        private ElementsManagementListElementViewModel selectedItem;
        private ObservableCollection<ElementsManagementListElementViewModel> objectList;
        private string newAddItem;
        private Action<string> _searchCallback;

        #endregion private members

        /// <summary>
        /// Leaves both lists unset, so LoadAllItems must be called before the list is shown or any
        /// command runs.
        /// </summary>
        public GenericListViewModel() {
        }

        public GenericListViewModel(List<BaseModel> allItems, List<BaseModel> selectedItems) {
            LoadAllItems(allItems, selectedItems);
        }

        public bool IsMultiPatientManager { get; set; }

        /// <summary>
        /// Setting this also raises change notification for CreationConfirmMessageText, so bindings
        /// to the prompt refresh whenever the edit mode switches.
        /// </summary>
        private EditType EditType {
            get => this.editType;
            set {
                this.editType = value;
                this.NotifyPropertyChanged(nameof(this.CreationConfirmMessageText));
            }
        }

        public bool IsLoading {
            get => this.isLoading;
            private set => this.ChangeProperty(ref isLoading, value);
        }

        public bool IsDeleteVisible { get; }

        public bool IsOverlayPopupVisible {
            get => this._isOverlayPopupVisible;
            set => this.ChangeProperty(ref this._isOverlayPopupVisible, value);
        }

        public bool IsDeletionPopupVisible {
            get => this._isDeletionPopupVisible;
            private set => ChangeProperty(ref this._isDeletionPopupVisible, value);
        }

        public bool IsCreationPopupVisible {
            get => this._isCreationPopupVisible;
            private set => this.ChangeProperty(ref this._isCreationPopupVisible, value);
        }

        /// <summary>
        /// Turning the blur on starts a background task that steps BlurRadius through 0, 3, 6, 9,
        /// 12 and 15 with 10 ms pauses between steps, giving a short ramp. Turning it off drops the
        /// radius to 0 at once.
        /// </summary>
        public bool IsBlurLayerVisible {
            get => this.isBlurLayerVisible;
            set {
                this.ChangeProperty(ref this.isBlurLayerVisible, value);

                if (value) {
                    Task.Run(async () => {
                        for (int i = 0; i < 17; i += 3) {
                            this.BlurRadius = i;
                            await Task.Delay(10);
                        }
                    });
                }
                else {
                    this.BlurRadius = 0;
                }
            }
        }

        public int BlurRadius {
            get => this.blurRadius;
            set {
                this.ChangeProperty(ref this.blurRadius, value);
            }
        }

        public bool IsRenameVisible {
            get => this.isRenameVisible;
            set => this.ChangeProperty(ref this.isRenameVisible, value);
        }

        public bool IsBcAgentRisksPopupVisible => this._isBcAgentRisksPopupVisible;

        public string OverlayTitle {
            get => this.overlayTitle;
            set => this.ChangeProperty(ref this.overlayTitle, value);
        }

        public string FullName {
            get => this.fullName;
            set => this.ChangeProperty(ref this.fullName, value);
        }

        public string OverlaySearchPlacehoder {
            get => this.overlaySearchPlaceholder;
            set => this.ChangeProperty(ref this.overlaySearchPlaceholder, value);
        }

        public string CreateNewListItemButtonText {
            get => this.createNewListItemButtonText;
            set => this.ChangeProperty(ref this.createNewListItemButtonText, value);
        }

        public string DeletionConfirmMessageText {
            get => this.deletionConfirmMessageText;
            set => this.ChangeProperty(ref this.deletionConfirmMessageText, value);
        }

        public string CreationConfirmMessageText {
            get => this.creationConfirmationMessageText;
            set => this.ChangeProperty(ref this.creationConfirmationMessageText, value);
        }

        public string RenameContextMessageText {
            get => this.renameContextMessageText;
            set => this.ChangeProperty(ref this.renameContextMessageText, value);
        }

        public string DeleteContextMessageText {
            get => this.deleteContextMessageText;
            set => this.ChangeProperty(ref this.deleteContextMessageText, value);
        }

        public string ConfirmButtonText {
            get => this.confirmButtonText;
            set => this.ChangeProperty(ref this.confirmButtonText, value);
        }

        public ElementsManagementListElementViewModel SelectedItem {
            get => this.selectedItem;
            set => this.ChangeProperty(ref this.selectedItem, value);
        }

        public ObservableCollection<ElementsManagementListElementViewModel> ObjectList {
            get => this.objectList;
            set => this.ChangeProperty(ref this.objectList, value);
        }

        public string NewAddItem {
            get => this.newAddItem;
            set => this.ChangeProperty(ref this.newAddItem, value);
        }

        #region Commands

        /// <summary>
        /// Each read of these command properties builds a new SimpleCommand bound to the matching
        /// method.
        /// </summary>
        public SimpleCommand ConfirmCommand => new SimpleCommand(this.Confirm);

        public SimpleCommand CancelCommand => new SimpleCommand(() => {
            ClosePopup();
        });

        public SimpleCommand CreateNewCommand => new SimpleCommand(this.OpenCreationPopup);

        public SimpleCommand DeleteItem => new SimpleCommand(this.DeleteItemPopup);

        public SimpleCommand RenameItem => new SimpleCommand(this.RenameItemPopup);

        /// <summary>
        /// Falls back to FilterObjectList the first time it is read, so search text filters the
        /// list unless another callback is assigned.
        /// </summary>
        public Action<string> SearchCallback {
            get => this._searchCallback ??= this.FilterObjectList;
            set => this.ChangeProperty(ref this._searchCallback, value);
        }

        #endregion Commands

        private void DeleteItemPopup() {
        }

        /// <summary>
        /// Needs a selected element. It prefills the name box with that element's Description, so
        /// Confirm's UpdateItem sees the current name when nothing new is typed.
        /// </summary>
        private void RenameItemPopup() {
            if (this.SelectedItem == null) {
                return;
            }

            this.EditType = EditType.Edit;

            switch (this.ViewType) {
                case ViewTypes.Groups:
                    this.CreationConfirmMessageText = AppResources.RenameGroup;
                    break;

                case ViewTypes.Symtomps:
                    this.CreationConfirmMessageText = AppResources.RenameSymptom;
                    break;

                case ViewTypes.RiskFactor:
                    this.CreationConfirmMessageText = AppResources.RenameRiskFactor;
                    break;
            }
            this.ConfirmButtonText = AppResources.Rename.ToUpper();
            this.NewAddItem = this.SelectedItem.Description;
            // Raises _windowsDepth to 1 from the list, which is the only depth where Confirm
            // performs the rename.
            this.FinalizePopupOpening();
            this.IsCreationPopupVisible = true;
            // rename should be visible only if we have at least one item to rename
            this.IsRenameVisible = this.AllItems.Count > 0 || this.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Trims the name and hands it to the owner. With no subscriber it reports success without
        /// changing anything. On true it renames the matching element in ObjectList by model Id;
        /// only the element's Description is changed here.
        /// </summary>
        private bool UpdateItem() {
            this.NewAddItem = this.NewAddItem.Trim();

            bool? success = this.OnUpdateItemDelegate?.Invoke(this.SelectedItem.Model, this.NewAddItem);

            // With no subscriber, the null-conditional call above did nothing, and the rename is
            // treated as done so the popup closes.
            if (this.OnUpdateItemDelegate == null || this.OnUpdateItemDelegate.GetInvocationList().Count() == 0) {
                return true;
            }
            if (success.Value) {
                this.ObjectList.First(item => item.Model.Id == this.SelectedItem.Model.Id).Description = this.NewAddItem;
                return true;
            }
            return false;
        }

        private bool DeleteSelectedItem() {
            return false;
        }

        /// <summary>
        /// Creates an item through OnAddNewItemDelegate. A returned model whose exact type is
        /// Group, RiskFactor or Symptom gets a checked list element. Any non-null result is also
        /// added to SelectedItems and AllItems, and a null result returns false.
        /// </summary>
        private bool SaveNewItem() {
            this.NewAddItem = this.NewAddItem.Trim();

            BaseModel NewItem = this.OnAddNewItemDelegate?.Invoke(this.NewAddItem);

            if (this.OnAddNewItemDelegate == null || this.OnAddNewItemDelegate.GetInvocationList().Count() == 0) {
                // unsubscribed from the delegate, just return from here
                return true;
            }

            // For example, typing "  Fever " passes "Fever" to the delegate. If it returns a
            // Symptom, a checked element showing that model's Description is appended.
            if (NewItem != null) {
                Type modelType = NewItem.GetType();

                if (modelType.Equals(typeof(Group))) {
                    this.ObjectList.Add(new ElementsManagementListElementViewModel {
                        Model = NewItem,
                        IsChecked = true,
                        Description = (NewItem as Group).Description,
                        CheckCommand = new RelayCommand(this.CheckCommand)
                    });
                }
                if (modelType.Equals(typeof(RiskFactor))) {
                    this.ObjectList.Add(new ElementsManagementListElementViewModel {
                        Model = NewItem,
                        IsChecked = true,
                        Description = (NewItem as RiskFactor).Description,
                        CheckCommand = new RelayCommand(this.CheckCommand)
                    });
                }
                if (modelType.Equals(typeof(Symptom))) {
                    this.ObjectList.Add(new ElementsManagementListElementViewModel {
                        Model = NewItem,
                        IsChecked = true,
                        Description = (NewItem as Symptom).Description,
                        CheckCommand = new RelayCommand(this.CheckCommand)
                    });
                }
                // Kept in both lists so that a later LoadItems rebuild still shows the item and
                // shows it checked.
                this.SelectedItems.Add(NewItem);
                this.AllItems.Add(NewItem);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Acts on the entered name only while exactly one inner popup is open, and a false result
        /// leaves the popup open for correction. At depth 0 success stays true, and
        /// ClosePopup(true) reports the checked models to the owner.
        /// </summary>
        private void Confirm() {
            bool success = true;

            // The wait cursor covers the synchronous delegate calls below.
            Application.Current.MainWindow.Cursor = Cursors.Wait;

            if (this._windowsDepth == 1) {
                switch (this.EditType) {
                    case EditType.New: {
                        success = this.SaveNewItem();
                        break;
                    }
                    case EditType.Edit: {
                        success = this.UpdateItem();
                        break;
                    }
                    case EditType.Delete: {
                        success = this.DeleteSelectedItem();
                        break;
                    }
                }
            }

            Application.Current.MainWindow.Cursor = Cursors.Arrow;

            if (success) {
                this.ClosePopup(true);
            }
        }

        /// <summary>
        /// Clears the name box and shows the creation popup in New mode. The prompt follows
        /// ViewType in the same way as in RenameItemPopup.
        /// </summary>
        private void OpenCreationPopup() {
            this.EditType = EditType.New;

            switch (this.ViewType) {
                case ViewTypes.Groups:
                    this.CreationConfirmMessageText = AppResources.CreateNewGroup;
                    break;

                case ViewTypes.Symtomps:
                    this.CreationConfirmMessageText = AppResources.CreateNewSymptom;
                    break;

                case ViewTypes.RiskFactor:
                    this.CreationConfirmMessageText = AppResources.CreateNewRiskFactor;
                    break;
            }

            this.ConfirmButtonText = AppResources.Create.ToUpper();
            this.NewAddItem = "";
            this.IsCreationPopupVisible = true;

            this.FinalizePopupOpening();
            // rename should be visible only if we have at least one item to rename
            this.IsRenameVisible = this.AllItems.Count > 0 || this.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Shared by both popup openers: blurs the list behind the popup and records one more open
        /// level.
        /// </summary>
        private void FinalizePopupOpening() {
            this.IsBlurLayerVisible = true;
            this._windowsDepth++;
        }

        /// <summary>
        /// At depth 0 this closes the whole list popup through OnCloseGenericPopupDelegate.
        /// Otherwise it hides the inner creation or deletion popup, removes the blur and steps back
        /// one level. After a successful Confirm at depth 1, the user therefore returns to the
        /// list, and a second Confirm or Cancel closes it.
        /// </summary>
        private void ClosePopup(bool confirmPressed = false) {
            if (_windowsDepth == 0) {
                OnCloseGenericPopupDelegate.Invoke(confirmPressed, GetSelectedList());
            }
            else {
                this.IsDeletionPopupVisible = false;
                this.IsCreationPopupVisible = false;
                this.IsBlurLayerVisible = false;
                this._windowsDepth--;
            }
            // rename should be visible only if we have at least one item to rename
            this.IsRenameVisible = this.AllItems.Count > 0 || this.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Does nothing before the first load. Otherwise it rebuilds ObjectList using the trimmed
        /// text as a prefix filter.
        /// </summary>
        private void FilterObjectList(string searchingString) {
            if (this.ObjectList == null)
                return;
            LoadItems(searchingString?.Trim());
        }

        #region Load with delegates and events

        /// <summary>
        /// Null arguments become empty lists, so a missing selection still builds the list.
        /// </summary>
        public void LoadAllItems(List<BaseModel> allItems, List<BaseModel> selectedItems) {
            this.AllItems = allItems ?? new List<BaseModel>();
            this.SelectedItems = selectedItems ?? new List<BaseModel>();
            LoadSelected();
        }

        /// <summary>
        /// Rebuilds the list, then sets each element's checkbox from SelectedItems by Id. With no
        /// selected items, the flags set by LoadItems are kept.
        /// </summary>
        public void LoadSelected() {
            if (this.SelectedItems == null) {
                return;
            }

            Application.Current.MainWindow.Cursor = Cursors.Wait;

            LoadItems();
            if (this.SelectedItems.Count > 0) {
                this.objectList.ForEach(item => item.IsChecked = this.SelectedItems.Exists(selected => selected.Id == item.Model.Id));
            }

            Application.Current.MainWindow.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Replaces ObjectList with a new collection on every call, and an empty AllItems leaves it
        /// empty.
        /// </summary>
        public void LoadItems(string filter = "") {
            this.IsRenameVisible = this.AllItems.Count > 0 || this.SelectedItems.Count > 0;

            this.ObjectList = new ObservableCollection<ElementsManagementListElementViewModel>();
            if (this.AllItems == null)
                return;
            if (this.AllItems.Count() == 0)
                return;
            BaseModel first = this.AllItems.First();
            List<ElementsManagementListElementViewModel> listElements = new List<ElementsManagementListElementViewModel>();

            // The first model's type decides which branch runs, and every item is then cast to
            // that type. A branch is taken when the type or its direct base type is Group,
            // RiskFactor or Symptom.
            Type type = first.GetType();

            // Keeps items whose Description starts with the filter, ignoring case, plus any
            // already selected item regardless of the filter, so checked entries never disappear
            // during a search.
            if (type.BaseType.Equals(typeof(Group)) || type.Equals(typeof(Group))) {
                this.AllItems.Where(item => ((item as Group).Description.StartsWith(filter, StringComparison.InvariantCultureIgnoreCase) || this.SelectedItems.Any(i => i.Id == (item as Group).Id)))
                    .OrderBy(i => (i as Group).Description)
                    .ForEach(item => {
                        listElements.Add(new ElementsManagementListElementViewModel {
                            Model = item,
                            IsChecked = this.SelectedItems.Any(i => i.Id == (item as Group).Id),
                            Description = (item as Group).Description,
                            CheckCommand = new RelayCommand(this.CheckCommand)
                        });
                    });
            }

            if (type.BaseType.Equals(typeof(RiskFactor)) || type.Equals(typeof(RiskFactor))) {
                this.AllItems.Where(item => ((item as RiskFactor).Description.StartsWith(filter, StringComparison.InvariantCultureIgnoreCase) || this.SelectedItems.Any(i => i.Id == (item as RiskFactor).Id)))
                    .OrderBy(i => (i as RiskFactor).Description)
                    .ForEach(item => {
                        listElements.Add(new ElementsManagementListElementViewModel {
                            Model = item,
                            IsChecked = this.SelectedItems.Any(i => i.Id == (item as RiskFactor).Id),
                            Description = (item as RiskFactor).Description,
                            CheckCommand = new RelayCommand(this.CheckCommand)
                        });
                    });
            }

            if (type.BaseType.Equals(typeof(Symptom)) || type.Equals(typeof(Symptom))) {
                this.AllItems.Where(item => ((item as Symptom).Description.StartsWith(filter, StringComparison.InvariantCultureIgnoreCase) || this.SelectedItems.Any(i => i.Id == (item as Symptom).Id)))
                    .OrderBy(i => (i as Symptom).Description)
                    .ForEach(item => {
                        listElements.Add(new ElementsManagementListElementViewModel {
                            Model = item,
                            IsChecked = this.SelectedItems.Any(i => i.Id == (item as Symptom).Id),
                            Description = (item as Symptom).Description,
                            CheckCommand = new RelayCommand(this.CheckCommand)
                        });
                    });
            }

            // Sorting checked items first (alphabetically), then unchecked ones (alphabetically)
            listElements = listElements.OrderByDescending(i => i.IsChecked).ThenBy(i => i.Description).ToList();

            // After the sort above, filter "ab" over Abd, Abc and a selected Xyz yields Xyz first,
            // then Abc, then Abd.
            listElements.ForEach(item => {
                this.ObjectList.Add(item);
            });
        }

        /// <summary>
        /// Receives the model Id as its parameter, cast to int. It flips the matching element's
        /// IsChecked, then adds its model to SelectedItems or removes the first selected model with
        /// that Id.
        /// </summary>
        private void CheckCommand(object param) {
            int currentId = (int)param;

            ElementsManagementListElementViewModel itemToCheck = this.ObjectList.First(item => item.Model.Id == currentId);

            itemToCheck.IsChecked = !itemToCheck.IsChecked;

            if (itemToCheck.IsChecked) {
                this.SelectedItems.Add(itemToCheck.Model);
            }
            else {
                BaseModel itemToRemove = this.SelectedItems.FirstOrDefault(i => i.Id == currentId);

                this.SelectedItems.Remove(itemToRemove);
            }
        }

        /// <summary>
        /// Reads the checked flags from ObjectList rather than from SelectedItems. Because the
        /// filter in LoadItems always keeps selected items, a search does not drop checked models
        /// from the result.
        /// </summary>
        public List<BaseModel> GetSelectedList() {
            List<BaseModel> result = new List<BaseModel>();

            this.ObjectList
                .Where(item => item.IsChecked)
                .ForEach(item => {
                    result.Add(item.Model);
                });

            return result;
        }

        #endregion Load with delegates and events
    }
}
