/*
 * Patient data access built on the shared Entity Framework unit of work. It searches undeleted
 * patients by name prefix, and optionally by group description or code, then optionally orders and
 * pages the query before running it on a worker thread. Soft deleting patients first marks their
 * sessions and those sessions' trials, logging each session, and then hands the patients to the
 * base implementation. Group, risk-factor and symptom links are removed through the tracked
 * context. They are saved at once, or left pending for a later SaveDbContext call when SaveOnDb is
 * false. Loading pulls one patient together with all three link collections and their targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SyviVia.Enums;
using Microsoft.EntityFrameworkCore;
using SyviVia.Interfaces.UnitOfWork;
using SyviVia.Interfaces.Repositories;
using SyviVia.Extensions;
using SyviVia.Model;
using BradeRio;

namespace SyviVia.Implementations.UnitOfWork
{
  public class PatientUnitOfWork : EntityFrameworkUnitOfWork, IPatientUnitOfWork
  {
    #region constructor
    public PatientUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository) { }
    #endregion

    #region Deletes

    protected override SaveActionResult SoftDeleteInternal<T>(T model, bool writeLog = true)
    {
      // Only sessions already loaded into patient.Sessions are marked. Each session's trials are
      // flagged and updated before the session itself, and each session gets its own DELETE log
      // entry.
      if (model is Patient patient)
      {
        foreach (var session in patient.Sessions)
        {
          session.Trials.ForEach(t => { t.Deleted = true; dbContext.Update(t); });
          session.Deleted = true;
          dbContext.Update(session);
          AddLogEntry(session, LogSubCategory.DELETE);
        }
      }
      
      return base.SoftDeleteInternal(model, writeLog);
    }

    protected override SaveActionResult SoftDeleteInternal<T>(IEnumerable<T> models, bool writeLog)
    {
      // The type test also matches sequences of any Patient subtype through IEnumerable
      // covariance. Any other sequence skips the cascade and goes straight to the base
      // implementation.
      if (models is IEnumerable<Patient> patients)
      {
        foreach (var patient in patients)
        {
          foreach (var session in patient.Sessions)
          {
            session.Trials.ForEach(t => { t.Deleted = true; dbContext.Update(t); });
            session.Deleted = true;
            dbContext.Update(session);
            AddLogEntry(session, LogSubCategory.DELETE);
          }
        }
      }

      return base.SoftDeleteInternal(models, writeLog);
    }

    #endregion

    #region Search Patients

    /// <summary>
    /// Filtering and materialisation run on a thread-pool thread, so the task completes with a
    /// fully loaded list in no particular order.
    /// </summary>
    public Task<List<Patient>> SearchPatients(string textSearch, SearchPatientsIncludingProperties includingProperties)
    {
      return Task.Run(() =>
      {
        return GetFilteredPatientQueryable(textSearch,includingProperties).ToList();
      });
    }

    /// <summary>
    /// The bool overloads map true to GroupDescription and false to None, so they never match on
    /// patient code.
    /// </summary>
    public Task<List<Patient>> SearchPatients(string textSearch, bool includeGroupDescription)
    {
      return SearchPatients(textSearch, includeGroupDescription? SearchPatientsIncludingProperties.GroupDescription : SearchPatientsIncludingProperties.None);
    }

    public Task<List<Patient>> SearchPatients(string textSearch, SearchPatientsIncludingProperties includingProperties, OrderBy orderByOrder)
    {
      return Task.Run(() =>
      {
        return GetFilteredPatientQueryable(textSearch, includingProperties,orderByOrder).ToList();
      });
    }

    public Task<List<Patient>> SearchPatients(string textSearch, bool includeGroupDescription, OrderBy orderByOrder)
    {
      return SearchPatients(textSearch, includeGroupDescription ? SearchPatientsIncludingProperties.GroupDescription : SearchPatientsIncludingProperties.None, orderByOrder);
    }

    public Task<List<Patient>> SearchPatients(string textSearch, SearchPatientsIncludingProperties includingProperties, OrderBy orderByOrder, int page, int quantity)
    {
      return Task.Run(() =>
      {
        // page is zero-based. With page 2 and quantity 20, Skip(40).Take(20) returns the 41st to
        // 60th matches in the chosen order.
        return GetFilteredPatientQueryable(textSearch, includingProperties,orderByOrder).Skip(page * quantity).Take(quantity).ToList();
      });
    }

    public Task<List<Patient>> SearchPatients(string textSearch, bool includeGroupDescription, OrderBy orderByOrder, int page, int quantity)
    {
      return SearchPatients(textSearch, includeGroupDescription ? SearchPatientsIncludingProperties.GroupDescription : SearchPatientsIncludingProperties.None, orderByOrder, page, quantity);
    }

    /// <summary>
    /// Builds the query over patients not marked deleted without running it. The undeleted sessions
    /// are handed to OrderPatientQueryable along with the patients.
    /// </summary>
    private IQueryable<Patient> GetFilteredPatientQueryable(string textSearch, SearchPatientsIncludingProperties includingProperties, OrderBy? orderByOrder = null)
    {
      IQueryable<Patient> patients = GetUndeleted<Patient>();
      IQueryable<Session> sessions = GetUndeleted<Session>();

      // Ordering is composed before filtering. Because the result is a single LINQ query, the
      // filtered rows still come back in that order.
      if (orderByOrder != null)
        patients = OrderByExtension.OrderPatientQueryable((OrderBy)orderByOrder, patients, sessions);

      // Null or empty text skips every filter and returns all undeleted patients.
      if (!string.IsNullOrEmpty(textSearch))
      {
        // Matching is a case-insensitive prefix test made by upper-casing both sides. The name is
        // tried in both orders, so the text "SMITH J" matches first name Jane, last name Smith
        // through "SMITH JANE".
        var textSearchToUpper = textSearch.ToUpper();
        switch (includingProperties)
        {
          case SearchPatientsIncludingProperties.None:
            patients = patients.Where(patient => (patient.FirstName.ToUpper() + " " + patient.LastName.ToUpper()).StartsWith(textSearchToUpper) || (patient.LastName.ToUpper() + " " + patient.FirstName.ToUpper()).StartsWith(textSearchToUpper));
            break;
          // Also matches when the description of any linked group starts with the text.
          case SearchPatientsIncludingProperties.GroupDescription:
            patients = patients.Where(patient => (patient.FirstName.ToUpper() + " " + patient.LastName.ToUpper()).StartsWith(textSearchToUpper) || 
                                                 (patient.LastName.ToUpper() + " " + patient.FirstName.ToUpper()).StartsWith(textSearchToUpper) || 
                                                 patient.PatientGroup.Any(pg => pg.Group.Description.ToUpper().StartsWith(textSearchToUpper)));
            break;
          case SearchPatientsIncludingProperties.PatientCode:
            patients = patients.Where(patient => (patient.FirstName.ToUpper() + " " + patient.LastName.ToUpper()).StartsWith(textSearchToUpper) || 
                                                 (patient.LastName.ToUpper() + " " + patient.FirstName.ToUpper()).StartsWith(textSearchToUpper) ||
                                                 patient.Code.ToUpper().StartsWith(textSearchToUpper));
            break;
          // This flag combination adds both group description and code matching. Any value not
          // listed falls to default and leaves the query unfiltered.
          case SearchPatientsIncludingProperties.GroupDescription | SearchPatientsIncludingProperties.PatientCode:
            patients = patients.Where(patient => (patient.FirstName.ToUpper() + " " + patient.LastName.ToUpper()).StartsWith(textSearchToUpper) ||
                                                 (patient.LastName.ToUpper() + " " + patient.FirstName.ToUpper()).StartsWith(textSearchToUpper) ||
                                                 patient.PatientGroup.Any(pg => pg.Group.Description.ToUpper().StartsWith(textSearchToUpper)) ||
                                                 patient.Code.ToUpper().StartsWith(textSearchToUpper));
            break;
          default:
            break;
        }
      }
      return patients;
    }

    public Task<List<string>> GetAllPatientCodes()
    {
      return Set<Patient>().Select(p=>p.Code).ToListAsync();
    }
    #endregion

    #region ClearGroupRelation
    /// <summary>
    /// Removes every PatientGroup row of the patient through the tracked set. With SaveOnDb false
    /// nothing is written: the removals stay pending in the context for a later save, the count is
    /// 0 and no log entry is added.
    /// </summary>
    public SaveActionResult ClearAllGroupRelations(int patientId, bool writeLog = true, bool SaveOnDb = true)
    {
      Set<PatientGroup>().Where(item => item.Patient.Id == patientId).ToList().ForEach(item =>
      {
        Set<PatientGroup>().Remove(item);
      });

      int saveResult = SaveOnDb ? SaveDbContext() : 0;
      if (writeLog && saveResult > 0)
        AddLogEntry(Set<PatientGroup>().AsEnumerable(), LogSubCategory.DELETE);

      // The returned id is always 0. The second value is the count SaveDbContext returned, or 0
      // when nothing was saved.
      return new SaveActionResult(0, saveResult);
    }
    #endregion
    
    #region RiskFactor and Symptom

    /// <summary>
    /// Same pattern as ClearAllGroupRelations, applied to the patient's risk-factor links.
    /// </summary>
    public SaveActionResult ClearAllRiskFactorRelations(int patientId, bool writeLog = true, bool SaveOnDb = true)
    {
      Set<PatientRiskFactor>().Where(item => item.Patient.Id == patientId).ToList().ForEach(item =>
      {
        Set<PatientRiskFactor>().Remove(item);
      });

      int saveResult = SaveOnDb ? SaveDbContext() : 0;
      if (writeLog && saveResult > 0)
        AddLogEntry(Set<PatientRiskFactor>().AsEnumerable(), LogSubCategory.DELETE);

      return new SaveActionResult(0, saveResult);
    }

    /// <summary>
    /// Same pattern for the patient's symptom links. writeLog only has an effect when the save
    /// returns more than zero.
    /// </summary>
    public SaveActionResult ClearAllSymptomRelations(int patientId, bool writeLog = true, bool SaveOnDb = true)
    {
      Set<PatientSymptom>().Where(item => item.Patient.Id == patientId).ToList().ForEach(item =>
      {
        Set<PatientSymptom>().Remove(item);
      });

      int saveResult = SaveOnDb ? SaveDbContext() : 0;
      if (writeLog && saveResult > 0)
        AddLogEntry(Set<PatientSymptom>().AsEnumerable(), LogSubCategory.DELETE);

      return new SaveActionResult(0, saveResult);
    }
    #endregion

    #region DeleteGroupRelation

    public SaveActionResult DeleteGroupRelation(PatientGroup patientGroup, bool writeLog = true, bool SaveOnDb = true)
    {
      // A missing link, group or patient returns (0, 0) without touching the context, because the
      // match below needs both ids.
      if (patientGroup == null)
        return new SaveActionResult(0, 0);
      if (patientGroup.Group == null)
        return new SaveActionResult(0, 0);
      if (patientGroup.Patient == null)
        return new SaveActionResult(0, 0);

      // Matches on both ids rather than on the passed instance, so a detached PatientGroup still
      // removes the tracked row. ToList materialises the matches before any removal starts.
      Set<PatientGroup>().Where(item => item.Patient.Id == patientGroup.Patient.Id && item.Group.Id == patientGroup.Group.Id).ToList().ForEach(item =>
      {
        Set<PatientGroup>().Remove(item);
      });

      int saveResult = SaveOnDb ? SaveDbContext() : 0;
      if (writeLog && saveResult > 0)
        AddLogEntry(Set<PatientGroup>().AsEnumerable(), LogSubCategory.DELETE);

      return new SaveActionResult(0, saveResult);
    }
    #endregion

    #region PatientSave and Load

    /// <summary>
    /// Loads risk factors, groups and symptoms through their link entities. First throws
    /// InvalidOperationException when no patient has the id.
    /// </summary>
    public Patient? LoadPatient(int patientId)
    {
      return
          dbContext.Patients
            .Where(i => i.Id == patientId)
               .Include(i => i.PatientRiskFactor)
                  .ThenInclude(i => i.RiskFactor)
              .Include(i => i.PatientGroup)
                .ThenInclude(i => i.Group)
              .Include(i => i.PatientSymptom)
                .ThenInclude(i => i.Symptom)
              .First();
    }

    public SaveActionResult SavePatient(Patient patient, bool writeLog = true, LogAction? action = null)
    {
      // An Id of 0 marks a new patient to insert, and any other Id updates the existing row.
      // Update attaches the patient and the entities reachable from it: those with a key as
      // modified, those without as added.
      bool isInsert = patient?.Id == 0;

      Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry<Patient> retorno;

      if (isInsert)
      {
        retorno = dbContext.Patients.Add(patient);
      }
      else
      {
        retorno = dbContext.Patients.Update(patient);
      }
      var result = SaveDbContext();

      if (writeLog && result > 0)
        AddLogEntry(retorno.Entity, isInsert ? LogSubCategory.CREATE : LogSubCategory.UPDATE, action);

      // The Id is read from the tracked entity after the save, so for an insert it carries the key
      // assigned during saving.
      return new SaveActionResult(retorno.Entity.Id, result);
    }
    #endregion
  }
}
