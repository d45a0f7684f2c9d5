using BradeRio;
using System.Collections.Generic;
using System.Linq;
using DrataRa.Enums;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Properties;
using DrataRa.Services;

namespace DrataRa.ViewModels.PatientList
{
    /// <summary>
    /// The group list opened for the patients checked in the patient list: the groups confirmed there are added to
    /// every one of those patients (groups a patient already has stay as they are).
    /// </summary>
    public class GroupManagementPopupViewModel : GenericListViewModel
    {
        private readonly List<int> _patientIds;
        private readonly IGroupUnitOfWork _groupUnitOfWork;

        public GroupManagementPopupViewModel(List<int> patientIds) : this(patientIds, DrataRaDependencyInjector.Instance.Resolve<IGroupUnitOfWork>())
        {
        }

        private GroupManagementPopupViewModel(List<int> patientIds, IGroupUnitOfWork groupUnitOfWork)
            : base(groupUnitOfWork.GetAllGroups().Cast<BaseModel>().ToList(), new List<BaseModel>())
        {
            _patientIds = patientIds;
            _groupUnitOfWork = groupUnitOfWork;
            IsMultiPatientManager = true;
            ViewType = ViewTypes.Groups;
            OverlayTitle = AppResources.Groups;
            OverlaySearchPlacehoder = AppResources.GroupSearch;
            CreateNewListItemButtonText = AppResources.CreateNewGroup;
            CreationConfirmMessageText = AppResources.CreateNewGroup;
            OnAddNewItemDelegate += AddGroup;
            OnUpdateItemDelegate += RenameGroup;
            OnCloseGenericPopupDelegate += SaveGroups;
        }

        private BaseModel AddGroup(string description)
        {
            if (string.IsNullOrEmpty(description) || _groupUnitOfWork.DescriptionGroupAlreadyExists(0, description))
                return null;
            return _groupUnitOfWork.AddGroup(description);
        }

        private bool? RenameGroup(BaseModel item, string description)
        {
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
                    var patientGroupIds = _groupUnitOfWork.GetGroupsByPatient(patientId).Select(pg => pg.GroupId).ToList();
                    foreach (var group in selectedGroups.OfType<Group>().Where(g => !patientGroupIds.Contains(g.Id)))
                        await _groupUnitOfWork.SaveEntity(new PatientGroup { PatientId = patientId, GroupId = group.Id });
                }
            }

            PopupUtility.ClosePopup(save);
        }
    }
}
