/*
 * Pages trials with page before quantity, the same order as IUnitOfWork.GetAll.
 */
using BradeRio;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace SyviVia.Interfaces.UnitOfWork;
public interface ITrialUnitOfWork : IUnitOfWork
{
    Task<List<Trial>> GetAllTrials(int page, int quantity);
}
