/*
 * Supplies the FHIR Observation details for the shared FhirObservationService base: how a new
 * Observation is created, and how its value, category and spirometry reference range are set.
 * Callers build one, fill it, read Observation and then dispose it, which clears that reference.
 */
using Hl7.Fhir.Model;
using ObveLio.Extensions.ValneviaModels;
using ValneviaFHIRShared.Models.Parameters;
using GaltaTia.Models.Coding;
using System;
using System.Collections.Generic;

namespace ObveLio.Implementations
{
    internal class ObservationService :
        FhirObservationService<Observation>,
        IDisposable
    {
        internal ObservationService(
            ValneviaCodeableConcept codeableConcept,
            string patientId,
            DateTimeOffset timestamp,
            string? deviceId) :
            base(codeableConcept, patientId, timestamp, deviceId)
        {
        }

        internal ObservationService(
            Observation observation) : base(observation)
        {
        }

        public override void AddValueToObservation(double value, string unit)
        {
            // The value is a UCUM-coded Quantity. new decimal(double) throws OverflowException for
            // NaN, infinity or values beyond decimal's range.
            Observation.Value = new Quantity(new decimal(value), unit, "http://unitsofmeasure.org");
        }

        protected override Observation CreateNewObservation(ValneviaCodeableConcept codeableConcept, string patientId, DateTimeOffset timestamp)
        {
            // New observations are always final, refer to the patient as Patient/{id}, and take
            // the timestamp as the effective time.
            return new Observation()
            {
                Status = ObservationStatus.Final,
                Code = codeableConcept.GetCodeableConcept(),
                Subject = new ResourceReference("Patient/" + patientId),
                Effective = new FhirDateTime(timestamp)
            };
        }

        protected override Observation CreateNewObservation(ValneviaCodeableConcept codeableConcept, string patientId, DateTimeOffset timestamp, string deviceId)
        {
            Observation observation = CreateNewObservation(codeableConcept, patientId, timestamp);
            if (deviceId != null)
            {
                // The device id is used as the reference as given, with no type prefix added,
                // unlike the patient reference.
                observation.Device = new ResourceReference(deviceId);
            }
            return observation;
        }

        public override void SetObservationCategory(ValneviaCodeableConcept categoryCodeableConcept)
        {
            // Replaces any existing categories with this single one.
            Observation.Category = new List<CodeableConcept>() { categoryCodeableConcept.GetCodeableConcept() };
        }

        public override void SetSpirometryReferenceRange(ValneviaCodeableConcept refRangeCodeableConcept, double llnValue, double predictedValue)
        {
            // ULN mirrors LLN around the predicted value: predicted 4.0 and LLN 3.2 give 2*4.0-3.2
            // = 4.8. The low and high quantities carry no unit.
            var uln = 2 * predictedValue - llnValue;
            Observation.ReferenceRange = new List<Observation.ReferenceRangeComponent>()
            {
                new Observation.ReferenceRangeComponent()
                {
                    Low = new Quantity()
                    {
                        Value = new decimal(llnValue)
                    },
                    High = new Quantity()
                    {
                        Value = new decimal(uln)
                    },
                    Type = refRangeCodeableConcept.GetCodeableConcept()
                }
            };
        }

        public void Dispose()
        {
            Observation = null;
        }
    }
}
