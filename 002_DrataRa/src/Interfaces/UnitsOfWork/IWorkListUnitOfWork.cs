/*
 * Declares worklist storage: listing undeleted worklists, optionally filtered by a patient search
 * configuration, and finding one by id or name. It also covers adding, removing and reordering
 * patients and deleting a list. Lookups default to trackEntity false.
 */
using SyviVia.Interfaces;
using BradeRio;
using System.Collections.Generic;
using DrataRa.Models;
using System.Threading.Tasks;

namespace DrataRa.Interfaces.UnitsOfWork
{
    public interface IWorkListUnitOfWork : IBaseDesertUnitOfWork
    {
        Task<List<Worklist>> GetAllUndeleteAsync(PatientSearchConfiguration searchConfiguration = null);
        List<Worklist> GetAllUndelete(PatientSearchConfiguration searchConfiguration = null);
        Task<Worklist> GetByIdAsync(int id, bool trackEntity = false);
        /// <summary>
        /// The result is a nullable bool, so a caller has three outcomes to handle rather than two.
        /// </summary>
        Task<bool?> AddPatientToWorkListAsync(int workListId, int patientId);
        Task<Worklist> RemovePatientFromWorkListAsync(int workListId, int patientId);
        Task<bool> DeleteWorkListAsync(int workListId);
        Task<Worklist> GetByNameAsync(string workListName, bool trackEntity = false);
        Task<Worklist> MovePatientOrderAsync(int workListId, int patientId, MovingDirection direction);
    }

    public enum MovingDirection { Forward, Backward }
}
