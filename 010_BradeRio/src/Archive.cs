/*
 * Holds the data gathered for one archive: sessions, patients who have no session, a free-text
 * description, and the criteria used to decide when two patients are the same person.
 * SetUniqueCriteria turns a comma-separated string into a list of recognised field names.
 * GeneratePatientKey then builds one key per patient from those fields. Two patients are treated
 * as the same when their keys are equal. SetUniqueCriteria must be called first, because while the
 * list is empty every patient gets the same empty key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeRio
{
    [Serializable]
    public class Archive
    {
        #region Private Constants
        /// <summary>
        /// Only these names are accepted as criteria. GeneratePatientKey also uses this array to
        /// map a criterion of any letter case back to its canonical spelling.
        /// </summary>
        private static readonly string[] VALID_CRITERIA = {
            "Id",
            "CodIdFromDevice",
            "FirstName",
            "LastName",
            "DateOfBirth"
        };
        #endregion

        #region Properties
        public List<Session> Sessions { get; } = new();
        public List<Patient> PatientsWithoutSessions { get; } = new();
        public List<string> UniqueCriteria { get; private set; } = new();
        #endregion

        #region Methods

        public void AddSession(Session session)
        {
            Sessions.Add(session);
        }

        public void AddPatient(Patient patient)
        {
            PatientsWithoutSessions.Add(patient);
        }

        public string Description { get; set; }
        #endregion
        /// <summary>
        /// Sets the unique criteria from a comma-separated string
        /// </summary>
        public void SetUniqueCriteria(string uniqueBy)
        {
            // The old list instance is emptied before it is replaced. Any reference taken earlier
            // from UniqueCriteria is therefore left empty rather than holding the old criteria.
            UniqueCriteria.Clear();
            
            if (string.IsNullOrWhiteSpace(uniqueBy))
                return;
            
            // Criteria keep their input order and any duplicates. Unknown names are dropped
            // silently. For example, "lastname, Foo,,FirstName" yields lastname and FirstName.
            UniqueCriteria = uniqueBy
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(c => c.Trim())
                .Where(c => IsValidCriterion(c))
                .ToList();
        }
        
        /// <summary>
        /// Validates if a criterion is supported
        /// </summary>
        private bool IsValidCriterion(string criterion)
        {
            return VALID_CRITERIA.Contains(criterion, StringComparer.OrdinalIgnoreCase);
        }
        
        /// <summary>
        /// Generates a unique key for a patient based on the configured criteria
        /// </summary>
        public string GeneratePatientKey(Patient patient)
        {
            if (patient == null)
                throw new ArgumentNullException(nameof(patient));
                
            var keyParts = new List<string>();
            
            // The key has one part per criterion, in list order, joined by "|" and upper-cased.
            // For example, criteria lastname,FirstName with LastName " ab " and a null FirstName
            // give "AB|". Null fields become empty parts, and only the name fields are trimmed.
            foreach (var criterion in UniqueCriteria)
            {
                switch (VALID_CRITERIA.FirstOrDefault(v => string.Equals(v, criterion, StringComparison.OrdinalIgnoreCase)))
                {
                    // The Id criterion reads patient.Code and does not trim it.
                    case "Id":
                        keyParts.Add(patient.Code ?? string.Empty);
                        break;
                    case "CodIdFromDevice":
                        keyParts.Add(patient.CodIdFromDevice?.Trim() ?? string.Empty);
                        break;
                    case "FirstName":
                        keyParts.Add(patient.FirstName?.Trim() ?? string.Empty);
                        break;
                    case "LastName":
                        keyParts.Add(patient.LastName?.Trim() ?? string.Empty);
                        break;
                    case "DateOfBirth":
                        keyParts.Add(patient.DateOfBirth.ToString("yyyy-MM-dd"));
                        break;
                }
            }
            
            return string.Join("|", keyParts).ToUpperInvariant();
        }
    }
}
