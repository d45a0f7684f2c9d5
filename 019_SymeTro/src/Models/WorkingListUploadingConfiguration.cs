/*
 * Holds a patient list together with a predicted-values provider and standard; the constructor
 * stores each reference as given, without copying or checks.
 */
using BradeRio;
using System.Collections.Generic;

namespace SymeTro.Models
{
    public class WorkingListUploadingConfiguration
    {
        internal List<Patient> Patients { get; set; } = new List<Patient>();

        public WorkingListUploadingConfiguration(List<Patient> patients, PredictedValuesProvider predictedValuesProvider, PredictedProviderStandard predictedProviderStandard)
        {
            // Replaces the empty default list, so a null argument leaves Patients null.
            Patients = patients;
            PredictedProviderStandard = predictedProviderStandard;
            PredictedValuesProvider = predictedValuesProvider;
        }

        public PredictedValuesProvider PredictedValuesProvider { get; set; }

        public PredictedProviderStandard PredictedProviderStandard { get; set; }
    }
}
