/*
 * Adapts GenericListViewModel to the group popup. It loads every group, forwards the list's texts,
 * collection, selection and commands under the same names, and plugs in three callbacks. AddGroup
 * and RenameGroup write groups as the user creates or renames them. SaveGroups runs when the popup
 * closes and, on confirm, links the checked groups to each patient id given at construction.
 */
using BradeRio;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DrataRa.Enums;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Properties;
using DrataRa.Services;

namespace DrataRa.ViewModels
{
    /// <summary>
    /// The group list opened for the patients checked in the patient list (GroupManagementPopup shows it through
    /// ElementsManagementUserControl): the groups confirmed there are added to every one of those patients; groups a
    /// patient already has stay as they are.
    /// </summary>
    public class GroupManagementPopupViewModel : DesertViewModel
    {
        private readonly List<int> _patientIds;
        private readonly IGroupUnitOfWork _groupUnitOfWork;

        public GroupManagementPopupViewModel(List<int> patientIds)
        {
            _patientIds = patientIds;
            _groupUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IGroupUnitOfWork>();
            // The second list is empty, so no group starts checked, whatever groups the patients
            // already have.
            List = new GenericListViewModel(_groupUnitOfWork.GetAllGroups().Cast<BaseModel>().ToList(), new List<BaseModel>())
            {
                IsMultiPatientManager = true,
                OverlayTitle = AppResources.Groups,
                OverlaySearchPlacehoder = AppResources.GroupSearch,
                CreateNewListItemButtonText = AppResources.CreateNewGroup,
                CreationConfirmMessageText = AppResources.CreateNewGroup
            };
            List.ViewType = ViewTypes.Groups;
            List.OnAddNewItemDelegate += AddGroup;
            List.OnUpdateItemDelegate += RenameGroup;
            List.OnCloseGenericPopupDelegate += SaveGroups;
            // Re-raises the list's change notifications on this object; this works because the
            // forwarding properties below use the list's own property names.
            List.PropertyChanged += (_, e) => NotifyPropertyChanged(e.PropertyName);
        }

        public GenericListViewModel List { get; }

        public string OverlayTitle => List.OverlayTitle;
        public string OverlaySearchPlacehoder => List.OverlaySearchPlacehoder;
        public string CreateNewListItemButtonText => List.CreateNewListItemButtonText;
        public string CreationConfirmMessageText => List.CreationConfirmMessageText;
        public string ConfirmButtonText => List.ConfirmButtonText;
        public ObservableCollection<ElementsManagementListElementViewModel> ObjectList => List.ObjectList;

        public ElementsManagementListElementViewModel SelectedItem
        {
            get => List.SelectedItem;
            set => List.SelectedItem = value;
        }

        public string NewAddItem
        {
            get => List.NewAddItem;
            set => List.NewAddItem = value;
        }

        public SimpleCommand ConfirmCommand => List.ConfirmCommand;
        public SimpleCommand CancelCommand => List.CancelCommand;
        public SimpleCommand CreateNewCommand => List.CreateNewCommand;

        private BaseModel AddGroup(string description)
        {
            // Passes 0 as the group id, where a rename passes the group's own id. An empty or
            // taken name returns null and nothing is added.
            if (string.IsNullOrEmpty(description) || _groupUnitOfWork.DescriptionGroupAlreadyExists(0, description))
                return null;
            return _groupUnitOfWork.AddGroup(description);
        }

        private bool? RenameGroup(BaseModel item, string description)
        {
            // Returns false for an item that is not a Group, for an empty name, or for a name the
            // check reports as taken; otherwise it returns the result of UpdateGroup.
            if (item is not Group group || string.IsNullOrEmpty(description) || _groupUnitOfWork.DescriptionGroupAlreadyExists(group.Id, description))
                return false;
            group.Description = description;
            return _groupUnitOfWork.UpdateGroup(group);
        }

        private async void SaveGroups(bool save, List<BaseModel> selectedGroups)
        {
            if (save)
            {
                foreach (int patientId in _patientIds)
                {
                    // Links are read per patient, so each patient gets only what it lacks. With
                    // groups {1, 2} already linked and {2, 3} checked, only the link to 3 is
                    // saved.
                    var patientGroupIds = _groupUnitOfWork.GetGroupsByPatient(patientId).Select(pg => pg.GroupId).ToList();
                    foreach (var group in selectedGroups.OfType<Group>().Where(g => !patientGroupIds.Contains(g.Id)))
                        await _groupUnitOfWork.SaveEntity(new PatientGroup { PatientId = patientId, GroupId = group.Id });
                }
            }

            // Runs after every awaited save, so the popup closes only when all links are written;
            // on cancel it closes at once with false.
            PopupUtility.ClosePopup(save);
        }
    }
}
