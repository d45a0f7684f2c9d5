/*
 * Maintains the risk-factor catalogue: entries are found by Id, soft-deleted, renamed, listed and
 * created, and each change is saved immediately through SaveDbContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyviVia.Enums;
using SyviVia.Interfaces.UnitOfWork;
using SyviVia.Interfaces.Repositories;
using SyviVia.Extensions;
using SyviVia.Model;
using BradeRio;

namespace SyviVia.Implementations.UnitOfWork
{
  public class RiskFactorsUnitOfWork : EntityFrameworkUnitOfWork, IRiskFactorsUnitOfWork
  {
    #region contructor
    public RiskFactorsUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository) { }
    #endregion

    #region RiskFactor

    #region deletes

    /// <summary>
    /// Marks the stored row deleted rather than removing it. Returns false when no row has the
    /// given Id or when the save reports no change.
    /// </summary>
    public bool DeleteRiskFactor(RiskFactor riskFactor)
    {
      RiskFactor rf = FindRiskFactor(riskFactor);
      if (rf == null)
        return false;
      rf.Deleted = true;
      dbContext.RiskFactor.Update(rf);
      return SaveDbContext() > 0;
    }

    /// <summary>
    /// Looks up by primary key only, so the other fields of the argument are ignored. Find checks
    /// tracked entities before querying the database and returns null when nothing matches.
    /// </summary>
    public RiskFactor FindRiskFactor(RiskFactor riskFactor)
    {
      return dbContext.RiskFactor.Find(riskFactor.Id);
    }
    #endregion

    #region Update
    /// <summary>
    /// Only Description is copied onto the stored row. The Deleted flag and the other fields of the
    /// argument keep their stored values.
    /// </summary>
    public bool UpdateRiskFactor(RiskFactor riskFactor)
    {
      RiskFactor rf = FindRiskFactor(riskFactor);

      if (rf == null)
        return false;

      rf.Description = riskFactor.Description;

      dbContext.RiskFactor.Update(rf);
      return SaveDbContext() > 0;
    }
    #endregion

    #region Get

    /// <summary>
    /// Excludes soft-deleted entries and sorts the rest alphabetically by Description.
    /// </summary>
    public List<RiskFactor> GetAllRiskFactors()
    {
      return
        dbContext.RiskFactor.Where(item => !item.Deleted).OrderBy(item => item.Description)
        .ToList();
    }

    #endregion

    #region Save new
    public SaveActionResult NewRiskFactor(string riskName, bool writeLog = true, LogAction? action = null)
    {
      // A null or empty name returns (0, 0) without adding anything.
      if (String.IsNullOrEmpty(riskName))
        return new SaveActionResult(0, 0);

      RiskFactor riskFactor = new();

      riskFactor.Description = riskName;

      dbContext.RiskFactor.Add(riskFactor);
      int saveResult = SaveDbContext();

      if (writeLog && saveResult > 0)
        AddLogEntry(riskFactor, LogSubCategory.CREATE, action);

      // Id is read after the save, so it carries the key assigned on insert.
      return new SaveActionResult( riskFactor.Id, saveResult);
    }
    #endregion

    #endregion
  }
}
