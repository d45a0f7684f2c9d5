/*
 * Turns a patient's join entities into the groups, risk factors and symptoms they point to. The
 * results are deferred projections, so they reflect each collection's contents at the time they
 * are enumerated.
 */
using System.Collections.Generic;
using System.Linq;

namespace BradeRio
{
    public static class PatientExtension
    {
        public static IEnumerable<Group> GetGroups(this Patient patient)
        {
            return patient.PatientGroup.Select(pg => pg.Group);
        }

        public static IEnumerable<RiskFactor> GetRiskFactors(this Patient patient)
        {
            return patient.PatientRiskFactor.Select(pg => pg.RiskFactor);
        }

        public static IEnumerable<Symptom> GetSymptoms(this Patient patient)
        {
            return patient.PatientSymptom.Select(pg => pg.Symptom);
        }
    }
}
