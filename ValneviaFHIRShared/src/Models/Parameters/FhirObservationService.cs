/*
 * Base for building a FHIR observation for one measured parameter. Subclasses supply the
 * version-specific steps for creation, value, category and spirometry reference range. The
 * constructors either create a new observation or wrap an existing one.
 */
using GaltaTia.Models.Coding;

namespace ValneviaFHIRShared.Models.Parameters;

/// <summary>
/// Builds one FHIR observation (of the FHIR version's own model type) for a measured parameter
/// </summary>
public abstract class FhirObservationService<TObservation> where TObservation : class
{
    /// <summary>
    /// The abstract CreateNewObservation is called from here, so a subclass override runs before
    /// that subclass's constructor body. A null deviceId picks the overload without a device.
    /// </summary>
    protected FhirObservationService(ValneviaCodeableConcept codeableConcept, string patientId, DateTimeOffset timestamp, string? deviceId)
    {
        Observation = deviceId is null
            ? CreateNewObservation(codeableConcept, patientId, timestamp)
            : CreateNewObservation(codeableConcept, patientId, timestamp, deviceId);
    }

    protected FhirObservationService(TObservation observation)
    {
        Observation = observation;
    }

    public TObservation Observation { get; protected set; }

    public abstract void AddValueToObservation(double value, string unit);

    protected abstract TObservation CreateNewObservation(ValneviaCodeableConcept codeableConcept, string patientId, DateTimeOffset timestamp);

    protected abstract TObservation CreateNewObservation(ValneviaCodeableConcept codeableConcept, string patientId, DateTimeOffset timestamp, string deviceId);

    public abstract void SetObservationCategory(ValneviaCodeableConcept categoryCodeableConcept);

    public abstract void SetSpirometryReferenceRange(ValneviaCodeableConcept refRangeCodeableConcept, double llnValue, double predictedValue);
}
