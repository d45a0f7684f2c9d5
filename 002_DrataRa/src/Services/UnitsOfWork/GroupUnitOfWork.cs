/*
 * Manages patient groups with soft deletion. Every lookup, list and name check skips rows flagged
 * Deleted, and deleting only sets that flag. Update and delete first re-read the group by id
 * through FindGroup, so an unknown or already deleted id returns false without saving. There are
 * two ways to create a group. NewGroup saves through SaveDbContext, may log, and returns a
 * SaveActionResult. AddGroup calls SaveChanges directly without logging and returns the entity or
 * null.
 */
using SyviVia;
using SyviVia.Enums;
using SyviVia.Interfaces.Repositories;
using SyviVia.Model;
using BradeRio;
using DrataRa.Interfaces.UnitsOfWork;

namespace DrataRa.Services.UnitsOfWork;

    public class GroupUnitOfWork : BaseDesertUnitOfWork, IGroupUnitOfWork
    {
        public GroupUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository)
        : base(dbContext, logEntryRepository)
        {
        }

        /// <summary>
        /// Only the Id of the passed group is used. The result is true only when the save reports
        /// at least one change.
        /// </summary>
        public bool DeleteGroup(Group group)
        {
            var groupDelete = FindGroup(group.Id);

            if (groupDelete == null)
                return false;

            groupDelete.Deleted = true;
            dbContext.Groups.Update(groupDelete);
            return SaveDbContext() > 0;
        }

        public Group FindGroup(int groupId)
        {
            var group = dbContext.Groups.Where(group => !group.Deleted)
                                    .FirstOrDefault(group => group.Id == groupId);
            return group;
        }

        public List<Group> GetAllGroups()
        {
            return dbContext.Groups.Where(item => !item.Deleted)
                .OrderBy(item => item.Description).ToList();
        }

        public List<PatientGroup> GetGroupsByPatient(int patientID)
        {
            // Filters out deleted link rows, but this filter does not look at whether the linked
            // group is deleted.
            return dbContext.PatientGroup.Where(item => item.Patient.Id == patientID && !item.Deleted)
                .OrderBy(item => item.Group.Description).ToList();
        }

        public bool DescriptionGroupAlreadyExists(int groupId, string description)
        {
            // Compares case-insensitively and excludes the group's own id, so keeping a group's
            // name while editing it is not a duplicate. Example: description "control", with
            // another undeleted group named "Control", returns true.
            return dbContext.Groups.Where(group =>
                                group.Id != groupId && !group.Deleted &&
                                group.Description.ToLower() == description.ToLower()).Count() > 0;
        }

        public SaveActionResult NewGroup(string groupName, bool writeLog = true, LogAction? action = null)
        {
            // A null or empty name adds nothing and returns id 0 with 0 changes.
            if (string.IsNullOrEmpty(groupName))
            {
                return new SaveActionResult(0, 0);
            }

            var newGroup = new Group();
            newGroup.Description = groupName;
            dbContext.Groups.Add(newGroup);

            var changeCount = SaveDbContext();

            if (writeLog && changeCount > 0)
            {
                AddLogEntry(newGroup, LogSubCategory.CREATE, action);
            }

            // newGroup.Id is read after the save, which fills it in for the inserted row.
            return new SaveActionResult(newGroup.Id, changeCount);
         }

        public Group AddGroup(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                return null;
            }

            var newGroup = new Group
            {
                Description = groupName
            };
            dbContext.Groups.Add(newGroup);

            // Returns null both for an empty name and when the save reports no changes.
            return dbContext.SaveChanges() > 0 ? newGroup : null;
        }

        public bool UpdateGroup(Group group)
        {
            var groupUpdated = FindGroup(group.Id);
            if (groupUpdated == null)
                return false;

            // Only Description is copied from the passed group; its other fields are ignored.
            groupUpdated.Description = group.Description;
            dbContext.Groups.Update(groupUpdated);
            return SaveDbContext() > 0;
        }
    }
