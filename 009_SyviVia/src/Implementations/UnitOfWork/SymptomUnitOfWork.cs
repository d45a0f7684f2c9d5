/*
 * Keeps the symptom catalogue: it lists undeleted symptoms and adds, renames or soft-deletes them,
 * committing each write at once through SaveDbContext. Update and delete both look up the stored
 * row by Id with FindSymptom and change only that tracked entity, never the object passed in.
 */
using SyviVia.Enums;
using SyviVia.Interfaces.Repositories;
using SyviVia.Interfaces.UnitOfWork;
using SyviVia.Model;
using BradeRio;

namespace SyviVia.Implementations.UnitOfWork
{
    /// <summary>
    /// The symptom unit.
    /// </summary>
    public class SymptomUnitOfWork : EntityFrameworkUnitOfWork, ISymptomUnitOfWork
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SymptomUnitOfWork"/> class.
        /// </summary>
        public SymptomUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
        {
        }

        /// <summary>
        /// Get all symptoms.
        /// </summary>
        /// <returns></returns>
        public List<Symptom> GetAllSymptoms()
        {
            // Filters on the Deleted flag directly and sorts by Description, so the list is
            // alphabetical and soft-deleted symptoms drop out.
            return Set<Symptom>().Where(item => !item.Deleted).OrderBy(item => item.Description).ToList();
        }

        /// <summary>
        /// Adds new symptom.
        /// </summary>
        /// <param name="symptomName"></param>
        /// <returns></returns>
        public SaveActionResult NewSymptom(string symptomName, bool writeLog = true, LogAction? action = null)
        {
            // A null or empty name is rejected with Id 0 and zero affected rows, before anything
            // is added.
            if (string.IsNullOrEmpty(symptomName))
            {
                return new SaveActionResult(0, 0);
            }
            Symptom newSymptom = new()
            {
                Description = symptomName
            };
            Set<Symptom>().Add(newSymptom);
            int result = SaveDbContext();
            // Logs only when writeLog is set and the save changed rows; action may be null.
            if (writeLog && result > 0)
            {
                AddLogEntry(newSymptom, LogSubCategory.CREATE, action);
            }

            // Read after SaveDbContext, so Id holds the key the database assigned.
            return new SaveActionResult(newSymptom.Id, result);
        }

        /// <summary>
        /// Updates the symptom.
        /// </summary>
        /// <param name="symptom">The symptom.</param>
        /// <returns></returns>
        public bool UpdateSymptom(Symptom symptom)
        {
            var entity = FindSymptom(symptom);
            if (entity == null)
            {
                return false;
            }

            // Only Description is copied across, and other fields of the passed symptom are
            // ignored; no log entry is written.
            entity.Description = symptom.Description;
            Set<Symptom>().Update(entity);

            return SaveDbContext() > 0;
        }

        /// <summary>
        /// Deletes the symptom.
        /// </summary>
        /// <param name="symptom">The symptom.</param>
        /// <returns></returns>
        public bool DeleteSymptom(Symptom symptom)
        {
            var entity = FindSymptom(symptom);
            if (entity == null)
            {
                return false;
            }

            // Soft delete: the row stays and only its flag changes, which keeps it out of
            // GetAllSymptoms.
            entity.Deleted = true;
            Set<Symptom>().Update(entity);

            return SaveDbContext() > 0;
        }

        /// <summary>
        /// Finds the symptom.
        /// </summary>
        /// <param name="symptom">The symptom.</param>
        /// <returns></returns>
        public Symptom FindSymptom(Symptom symptom)
        {
            // Find looks up by primary key and returns an already tracked entity without a query,
            // or null when no row has that Id; deleted symptoms are still found.
            return Set<Symptom>().Find(symptom.Id);
        }
    }
}
