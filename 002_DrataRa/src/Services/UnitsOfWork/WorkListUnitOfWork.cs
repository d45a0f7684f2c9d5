/*
 * Handles worklists: reading them with their patients, adding, removing and reordering patients,
 * and soft-deleting whole lists, all through the shared database context from the base class.
 * Patients sit in a worklist through WorklistPatients link rows whose Order field gives their
 * position. Each method that changes a list loads it with its links, sorted by Order, and its
 * patients, edits those tracked entities in memory, then saves once. Reads can skip change
 * tracking, and the list queries leave out soft-deleted worklists.
 */
using Microsoft.EntityFrameworkCore;
using SyviVia;
using SyviVia.Interfaces.Repositories;
using BradeRio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Models;

namespace DrataRa.Services.UnitsOfWork;

public class WorkListUnitOfWork : BaseDesertUnitOfWork, IWorkListUnitOfWork
{
    public WorkListUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository)
        : base(dbContext, logEntryRepository) { }

    public async Task<List<Worklist>> GetAllUndeleteAsync(PatientSearchConfiguration searchConfiguration = null)
    {
        return await GetIQueryableAllUndelete(searchConfiguration).ToListAsync();
    }

    public List<Worklist> GetAllUndelete(PatientSearchConfiguration searchConfiguration = null)
    {
        return GetIQueryableAllUndelete(searchConfiguration).ToList();
    }

    public async Task<Worklist> GetByIdAsync(int id, bool trackEntity = false)
    {
        // Tracked entities can be edited and saved through the same context; untracked ones are
        // read-only snapshots.
        var qry = trackEntity == true ? dbContext.Worklists : dbContext.Worklists.AsNoTracking();
        return await qry
            .Include(w => w.PatientList.OrderBy(pl => pl.Order))
            .ThenInclude(wp => wp.Patient)
            .FirstOrDefaultAsync(w => w.Id == id);
    }

    public async Task<bool?> AddPatientToWorkListAsync(int workListId, int patientId)
    {
        var workList = await dbContext.Worklists
            .Include(w => w.PatientList.OrderBy(pl => pl.Order))
            .ThenInclude(wp => wp.Patient)
            .SingleOrDefaultAsync(w => w.Id == workListId);
        if (workList == null)
            return null;
        // Null means the worklist was not found. False covers a list already holding 20 or more
        // entries, a patient already on the list, or an unknown patient id.
        if (workList.PatientList.Count >= 20)
            return false;
        if (workList.PatientList.Exists(pl => pl.Patient.Id == patientId))
            return false;

        var patient = await dbContext.Patients.SingleOrDefaultAsync(p => p.Id == patientId);
        if (patient == null)
            return false;

        // The new entry goes to the end of the list. With entries at orders 0, 1 and 2, Count is
        // 3, so the patient gets order 3.
        WorklistPatients worklistOrder = new()
        {
            Patient = patient,
            Worklist = workList,
            Order = workList.PatientList.Count
        };
        workList.PatientList.Add(worklistOrder);
        await dbContext.SaveChangesAsync();
        return true;
    }

    public async Task<Worklist> RemovePatientFromWorkListAsync(int workListId, int patientId)
    {
        var workList = await dbContext.Worklists
            .Include(w => w.PatientList.OrderBy(pl => pl.Order))
            .ThenInclude(wp => wp.Patient)
            .SingleOrDefaultAsync(w => w.Id == workListId);
        if (workList == null)
            return null;

        var worklistOrder = workList.PatientList.FirstOrDefault(w => w.Patient.Id == patientId);
        workList.PatientList.Remove(worklistOrder);
        // The remaining entries are renumbered from zero to close the gap. Orders 0, 2 and 3 left
        // after removing order 1 become 0, 1 and 2.
        int newOrder = 0;
        foreach (var relation in workList.PatientList.OrderBy(pl => pl.Order).ToList())
            relation.Order = newOrder++;
        await dbContext.SaveChangesAsync();
        return workList;
    }

    public async Task<bool> DeleteWorkListAsync(int workListId)
    {
        var workList = await dbContext.Worklists.SingleOrDefaultAsync(w => w.Id == workListId);
        if (workList == null)
            return false;

        // This is a soft delete: the row stays in the database, and the list queries in this class
        // then leave it out. The method returns true only when the save writes at least one row.
        workList.Deleted = true;
        dbContext.Update(workList);
        return await dbContext.SaveChangesAsync() > 0;
    }

    public async Task<Worklist> GetByNameAsync(string workListName, bool trackEntity = false)
    {
        var qry = trackEntity == true ? dbContext.Worklists : dbContext.Worklists.AsNoTracking();
        // This returns the first worklist with this exact name that is not marked deleted, with
        // its entries sorted by Order.
        return await qry
            .OrderBy(w => w)
            .Include(w => w.PatientList.OrderBy(pl => pl.Order))
            .ThenInclude(wp => wp.Patient)
            .FirstOrDefaultAsync(w => w.Name == workListName && !w.Deleted);
    }

    public async Task<Worklist> MovePatientOrderAsync(int workListId, int patientId, MovingDirection direction)
    {
        var workList = await dbContext.Worklists
           .Include(w => w.PatientList.OrderBy(pl => pl.Order))
           .ThenInclude(wp => wp.Patient)
           .SingleOrDefaultAsync(w => w.Id == workListId);
        if (workList == null)
            return null;

        var worklistOrder = workList.PatientList.FirstOrDefault(w => w.Patient.Id == patientId);
        if (worklistOrder == null)
            return null;

        // Moving swaps Order values with the neighbouring entry. With orders 0, 1 and 2, moving
        // the entry at 1 forward gives it 2 and gives the old order-2 entry 1.
        int currentRelationIndex = worklistOrder.Order;
        if (direction == MovingDirection.Forward)
        {
            // Entries were loaded sorted by Order, so the first one with a higher Order is the
            // next entry in the list. If there is none, the list comes back unchanged and nothing
            // is saved.
            var relation = workList.PatientList.FirstOrDefault(pl => pl.Order > currentRelationIndex);
            if (relation == null)
                return workList;
            worklistOrder.Order = relation.Order;
            relation.Order = currentRelationIndex;
        }

        if (direction == MovingDirection.Backward)
        {
            // The last entry with a lower Order is the one just before this entry, for the same
            // reason as above.
            var relation = workList.PatientList.LastOrDefault(pl => pl.Order < currentRelationIndex);
            if (relation == null)
                return workList;
            worklistOrder.Order = relation.Order;
            relation.Order = currentRelationIndex;
        }

        dbContext.Update(workList);
        int isSaved = await dbContext.SaveChangesAsync();
        // Null here means the save wrote no rows.
        return isSaved == 0 ? null : workList;
    }

    /// <summary>
    /// Builds a deferred, untracked query over worklists that are not deleted, each with its link
    /// rows but not their patients. The two public wrappers run it synchronously or asynchronously.
    /// </summary>
    private IQueryable<Worklist> GetIQueryableAllUndelete(PatientSearchConfiguration searchConfiguration)
    {
        var worklists = dbContext
            .Worklists
            .AsNoTracking()
            .Include(w => w.PatientList)
            .Where(w => !w.Deleted);
        if (searchConfiguration != null)
        {
            // The match is case-insensitive and finds the trimmed search text anywhere in the
            // name, so a search for " card " matches "Cardiology".
            if (!string.IsNullOrWhiteSpace(searchConfiguration.TextSearch))
                worklists = worklists.Where(w => w.Name
                    .ToLower()
                    .Contains(searchConfiguration.TextSearch.Trim().ToLower()));

            // Any other OrderBy value leaves the query with no ordering of its own.
            switch (searchConfiguration.OrderBy)
            {
                case PatientSearchConfiguration.OrderType.BY_NAME:
                    worklists = searchConfiguration.IsAscendingOrder ?
                        worklists.OrderBy(w => w.Name) :
                        worklists.OrderByDescending(w => w.Name);
                    break;
                case PatientSearchConfiguration.OrderType.BY_CREATION_DATE:
                    worklists = searchConfiguration.IsAscendingOrder ?
                         worklists.OrderBy(w => w.CreationDate) :
                         worklists.OrderByDescending(w => w.CreationDate);
                    break;
            }
        }
        return worklists;
    }
}
