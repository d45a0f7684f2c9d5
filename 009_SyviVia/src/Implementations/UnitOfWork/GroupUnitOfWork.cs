/*
 * Creates, renames, soft-deletes and lists patient groups on the shared context. Every lookup
 * skips groups flagged Deleted, so a deleted group cannot be found, renamed or deleted again.
 * Writes save at once, and a positive saved-row count means success.
 */
using SyviVia.Enums;
using SyviVia.Interfaces.Repositories;
using SyviVia.Interfaces.UnitOfWork;
using SyviVia.Model;
using BradeRio;
using System.Collections.Generic;
using System.Linq;

namespace SyviVia.Implementations.UnitOfWork
{
    public class GroupUnitOfWork : EntityFrameworkUnitOfWork, IGroupUnitOfWork
    {
        public GroupUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository) { }

        public bool DeleteGroup(Group group)
        {
            var persistedGroup = FindGroup(group.Id);
            if (persistedGroup == null)
            {
                return false;
            }

            // Deletion only sets the flag; the row stays in the database.
            persistedGroup.Deleted = true;

            this.dbContext.Groups.Update(persistedGroup);
            return SaveDbContext() > 0;
        }

        public Group? FindGroup(int groupId)
        {
            return dbContext.Groups.Where(group => group.Deleted == false).FirstOrDefault(group => group.Id == groupId);
        }

        public List<Group> GetAllGroups()
        {
            return dbContext.Groups.Where(item => !item.Deleted).OrderBy(item => item.Description).ToList();
        }
        public List<PatientGroup> GetGroupsByPatient(int patientID)
        {
            return dbContext.PatientGroup.Where(item => item.Patient.Id == patientID && !item.Deleted).OrderBy(item => item.Group.Description).ToList();
        }

        public SaveActionResult NewGroup(string groupName, bool writeLog = true, LogAction? action = null)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                // An empty name saves nothing and reports a zero Id and zero rows.
                return new SaveActionResult(0, 0);
            }

            var model = new Group();
            model.Description = groupName;

            dbContext.Groups.Add(model);
            var result = SaveDbContext();
            if (writeLog && result > 0)
            {
                // The log entry is written only when the caller asks for it and the save actually
                // stored rows.
                AddLogEntry(model, LogSubCategory.CREATE, action);
            }

            // The new group's Id is read after the save, which is when it is filled in.
            return new SaveActionResult(model.Id, result);
        }

        public bool UpdateGroup(Group group)
        {
            var currentGroup = FindGroup(group.Id);
            if (currentGroup == null)
            {
                return false;
            }

            currentGroup.Description = group.Description;

            this.dbContext.Groups.Update(currentGroup);
            return SaveDbContext() > 0;
        }
    }
}
