using System.Collections.Generic;
using System.Threading.Tasks;
using SyviVia.Interfaces;
using SyviVia.Model;
using BradeRio;

namespace DrataRa.Interfaces.UnitsOfWork;

public interface IBaseDesertUnitOfWork : IUnitOfWork
{
    /// <summary> Sets a flag on the parameter M named "Deleted" </summary>
    Task<SaveActionResult> SoftDelete<M>(int modelId, bool writeLog = true) where M : BaseModel;

    /// <summary> Sets a flag on M of boolean type "Deleted" </summary>
    Task<SaveActionResult> SoftDelete<M>(IEnumerable<int> modelIds, bool writeLog = true) where M: BaseModel;

    /// <summary>
    /// Detach the provided entity from ChangeTracker
    /// </summary>
    void InvalidateEntity<T>(T model) where T : BaseModel;
}
