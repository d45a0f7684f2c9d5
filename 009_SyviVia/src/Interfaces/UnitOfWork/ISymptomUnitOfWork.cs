using SyviVia.Enums;
using SyviVia.Model;
using BradeRio;
using System.Collections.Generic;

namespace SyviVia.Interfaces.UnitOfWork
{
    public interface ISymptomUnitOfWork : IUnitOfWork
    {
        /// <summary>
        /// Returns all patient symptoms.
        /// </summary>
        /// <returns>A collection of sympton containing all patient symptoms.</returns>
        List<Symptom> GetAllSymptoms();

        /// <summary>
        /// Create a new Symptom.
        /// </summary>
        /// <param name="symptomName">Symptom's description.</param>
        /// <returns>An status code indicating wherever the save was success (code 0) or otherwise</returns>
        SaveActionResult NewSymptom(string symptomName, bool writeLog = true, LogAction? action = null);

        /// <summary>
        /// Deletes a Symptom.
        /// </summary>
        /// <param name="symptom">The symptom to delete.</param>
        /// <returns>True to success; false otherwise.</returns>
        bool DeleteSymptom(Symptom symptom);

        /// <summary>
        /// Update Symptom description.
        /// </summary>
        /// <param name="symptom">Symptom to be updated.</param>
        /// <returns>True to success; false otherwise.</returns>
        bool UpdateSymptom(Symptom symptom);

        Symptom FindSymptom(Symptom symptom);
    }
}
