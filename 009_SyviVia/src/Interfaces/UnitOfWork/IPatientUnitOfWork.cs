using SyviVia.Enums;
using SyviVia.Model;
using BradeRio;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SyviVia.Interfaces.UnitOfWork
{
    public interface IPatientUnitOfWork : IUnitOfWork
    {
        /// <summary>
        /// Search for a patient by his name, id, smoker name and sessions's tags name.
        /// </summary>
        /// <param name="textSearch">The textual parameter to search.</param>
        /// <returns>Collection of patients matching the search parameter.</returns>
        Task<List<Patient>> SearchPatients(string textSearch, SearchPatientsIncludingProperties includingProperties);

        Task<List<Patient>> SearchPatients(string textSearch, SearchPatientsIncludingProperties includingProperties, OrderBy orderByOrder);

        Task<List<Patient>> SearchPatients(string textSearch, SearchPatientsIncludingProperties includingProperties, OrderBy orderByOrder, int page, int quantity);

        Task<List<string>> GetAllPatientCodes();

        /// <summary>
        /// Saves the patient base informations.
        /// </summary>
        /// <param name="patient">The patient to save.</param>
        SaveActionResult SavePatient(Patient patient, bool writeLog = true, LogAction? action = null);

        /// <summary>
        /// Loads patient complete information.
        /// </summary>
        /// <param name="patientId">Patient ID to load.</param>
        /// <returns>An object Paciente containing its own patients list.</returns>
        Patient LoadPatient(int patientId);

        /// <summary>
        /// Removes all record of patient group relations.
        /// </summary>
        /// <param name="patientId">Patient Identifier.</param>
        SaveActionResult ClearAllGroupRelations(int patientId, bool writeLog = true, bool SaveOnDb = true);

        /// <summary>
        /// Removes all record of patient symptom relations.
        /// </summary>
        /// <param name="patientId">Patient Identifier.</param>
        SaveActionResult ClearAllSymptomRelations(int patientId, bool writeLog = true, bool SaveOnDb = true); 

        /// <summary>
        /// Removes all record of patient risk factor relations.
        /// </summary>
        /// <param name="patientId">Patient Identifier.</param>
        SaveActionResult ClearAllRiskFactorRelations(int patientId, bool writeLog = true, bool SaveOnDb = true);

        /// <summary>
        /// Deletes the group relation (not Group or Patient itself, only the Patient and Group relation)
        /// </summary>
        /// <param name="patientGroup"></param>
        /// <param name="writeLog"></param>
        /// <returns></returns>
        SaveActionResult DeleteGroupRelation(PatientGroup patientGroup, bool writeLog = true, bool SaveOnDb = true);
    }
}
