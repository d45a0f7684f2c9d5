/*
 * Builds an AnthropometricParameter from a FHIR Observation. The parameter code comes from the
 * caller or the observation's code, and the value and unit come from its Quantity. The time comes
 * from the effective date, the period start or the issued instant. A unit that matches no
 * MeasureUnitCode selects the constructor without a unit.
 */
using Hl7.Fhir.Model;
using BradeRio;
using BradeRio.Utilities;
using GaltaTia.Models.Parameters;

namespace ObveLio.Extensions.FhirModels;

internal static class ObservationExtension
{
    internal static AnthropometricParameter GetAnthropometricParameter(
        this Observation observation,
        ParameterCode? parameterCode)
    {
        parameterCode ??= observation.Code.GetValneviaParameterCode();

        var quantity = observation.Value as Quantity;
        // Time sources are tried in order: an effective FhirDateTime, then the start of an
        // effective Period, then Issued. The result is read at zero offset and converted to local
        // time.
        var effective = observation.Effective as FhirDateTime
            ?? (observation.Effective as Period)?.StartElement
            ?? (observation.Issued is null ? null : new FhirDateTime(observation.Issued.Value));
        var measurementUnit = GetMeasureUnitCode(quantity?.Unit);
        var timeOfMeasurement = effective!.ToDateTimeOffset(TimeSpan.Zero).LocalDateTime;
        // A missing value, or one that is not a Quantity, becomes 0.
        var observationValue = quantity is null ? 0 : quantity.Value!.Value;

        return measurementUnit is null ?
            new AnthropometricParameter(parameterCode!.Value, (double)observationValue, timeOfMeasurement) :
            new AnthropometricParameter(parameterCode!.Value, (double)observationValue, measurementUnit!.Value, timeOfMeasurement);
    }

    /// <summary>
    /// Custom strings are tried across all codes before enum names, so a custom-string match takes
    /// precedence; a unit that matches neither gives null.
    /// </summary>
    private static MeasureUnitCode? GetMeasureUnitCode(string? observationUnit)
    {
        foreach (MeasureUnitCode measureUnitCode in EnumUtility<MeasureUnitCode>.GetEnumerable())
        {
            if (measureUnitCode.ToCustomString() == observationUnit)
            {
                return measureUnitCode;
            }
        }

        // also checking against the enum names, as ToCustomString() may differ from them.
        foreach (MeasureUnitCode measureUnitCode in EnumUtility<MeasureUnitCode>.GetEnumerable())
        {
            if (measureUnitCode.ToString() == observationUnit)
            {
                return measureUnitCode;
            }
        }

        return null;
    }
}
