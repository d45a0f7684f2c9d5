/*
 * Turns a measured parameter of a trial into a FHIR Observation by filling an ObservationService,
 * and tests whether a parameter code matches a FHIR CodeableConcept. ConvertToObservation builds
 * the service, reads its observation and lets the using block dispose the service. BundleUtility
 * uses the matching test to pair server responses back to parameters.
 */
using Hl7.Fhir.Model;
using ObveLio.Implementations;
using GaltaTia.Extensions;
using ValneviaFHIRShared.Extension;
using System.Linq;
using BradeRio;

namespace ObveLio.Extensions.ValneviaModels
{
    internal static class ParameterExtension
    {
        internal static Observation ConvertToObservation(this Parameter parameter,Trial trial,Session session)
        {
            // The return value is read before Dispose runs, so the caller keeps the observation
            // even though disposal clears the service's reference to it.
            using (ObservationService observationService = parameter.GetObservationService(trial,session))
            {
                return observationService.Observation;
            }
        }
        private static ObservationService GetObservationService(this Parameter parameter, Trial trial,Session session)
        {
            var observationService = new ObservationService(
                parameter.Code.GetCodeableConcept(),
                session.Patient.InteroperabilityId,
                trial.DateAndTime,
                trial.Device?.InteroperabilityId
                );

            observationService.SetObservationCategory(parameter.Code.GetParameterType().GetCodeableConcept());

            observationService.AddValueToObservation(parameter.MeasuredValue, parameter.MeasureUnit.ToFhirCode());

            // Only spirometry parameters get a reference range, built from their LLN and predicted
            // values.
            if (parameter is ParameterSpiro)
            {
                var codings = parameter.Code.GetSpirometryCoding();
                var refRangeConcept = codings.PredictedCodeableConcept;

                observationService.SetSpirometryReferenceRange(
                    refRangeConcept,
                    ((ParameterSpiro)parameter).LlnValue,
                    ((ParameterSpiro)parameter).PredictedValue);
            }

            return observationService;
        }

        internal static bool IsContainedInFhirCodeableConcept(this ParameterCode parameterCode, CodeableConcept fhirCodeableConcept)
        {
            var parameterCodeableConcept = parameterCode.GetCodeableConcept();
            // Matches on both code and system and ignores display. A FHIR concept with no codings
            // gives false.
            foreach (var coding in fhirCodeableConcept.Coding)
            {
                if (parameterCodeableConcept.ValneviaCodingList.Any(c => c.Code == coding.Code && c.System == coding.System))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
