/*
 * Synchronous group management on top of IUnitOfWork. NewGroup takes only a name and returns a
 * SaveActionResult, while DeleteGroup and UpdateGroup report success as a bool.
 */
using SyviVia.Enums;
using SyviVia.Model;
using BradeRio;
using System.Collections.Generic;

namespace SyviVia.Interfaces.UnitOfWork
{
    public interface IGroupUnitOfWork : IUnitOfWork
    {
        List<Group> GetAllGroups();

        SaveActionResult NewGroup(string groupName, bool writeLog = true, LogAction? action = null);

        bool DeleteGroup(Group group);

        bool UpdateGroup(Group group);

        Group FindGroup(int groupId);

        /// <summary>
        /// Returns PatientGroup links, not Group objects.
        /// </summary>
        List<PatientGroup> GetGroupsByPatient(int patientID);

    }
}
