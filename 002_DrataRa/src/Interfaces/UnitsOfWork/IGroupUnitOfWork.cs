/*
 * Contract for patient group data: listing, creating, updating, deleting and finding groups.
 */
using System.Collections.Generic;
using SyviVia.Enums;
using SyviVia.Interfaces;
using SyviVia.Model;
using BradeRio;

namespace DrataRa.Interfaces.UnitsOfWork;

public interface IGroupUnitOfWork : IBaseDesertUnitOfWork, IUnitOfWork
{
    /// <summary>
    /// Returns a list of all groups
    /// </summary>
    List<Group> GetAllGroups();

    /// <summary>
    /// Returns a SaveActionResult, while AddGroup returns the Group itself.
    /// </summary>
    SaveActionResult NewGroup(string groupName, bool writeLog = true, LogAction? action = null);

    Group AddGroup(string groupName);

    bool DeleteGroup(Group group);

    bool UpdateGroup(Group group);

    Group FindGroup(int groupId);

    List<PatientGroup> GetGroupsByPatient(int patientID);

    /// <summary>
    /// Takes a group id alongside the description, so a check can leave out the group being edited.
    /// </summary>
    bool DescriptionGroupAlreadyExists(int groupId, string description);
}
