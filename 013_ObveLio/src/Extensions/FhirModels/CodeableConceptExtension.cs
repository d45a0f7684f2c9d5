/*
 * Converts a FHIR CodeableConcept into a ValneviaCodeableConcept. Its name comes from a parameter
 * code, its display from the concept text and its codings from the FHIR codings, copied as system
 * and code pairs. The parameter code is resolved by matching the known codings of every
 * ParameterCode against the FHIR codings, and resolution throws when nothing matches.
 */
using Hl7.Fhir.Model;
using BradeRio;
using BradeRio.Utilities;
using GaltaTia.Extensions;
using GaltaTia.Models.Coding;

namespace ObveLio.Extensions.FhirModels;

internal static class CodeableConceptExtension
{
    internal static ValneviaCodeableConcept GetValneviaParameterCodeableConcept(
        this CodeableConcept fhirCodeableConcept,
        ParameterCode? parameterCode = null)
    {
        // A caller-supplied code skips the lookup; otherwise the lookup either returns a code or
        // throws.
        parameterCode ??= fhirCodeableConcept.GetValneviaParameterCode();

        return new ValneviaCodeableConcept(
            parameterCode is not null ? parameterCode.Value.GetCodeableConcept().Name : string.Empty,
            fhirCodeableConcept.GetDisplay(),
            fhirCodeableConcept.GetValneviaCodingList().ToList());
    }

    private static IEnumerable<ValneviaCoding> GetValneviaCodingList(this CodeableConcept fhirCodeableConcept)
    {
        foreach (var fhirCoding in fhirCodeableConcept.Coding)
        {
            yield return new ValneviaCoding(fhirCoding.System, fhirCoding.Code);
        }
    }

    private static string GetDisplay(this CodeableConcept fhirCodeableConcept)
    {
        if (fhirCodeableConcept.Text is not null)
        {
            return fhirCodeableConcept.Text;
        }
        else
        {
            // Without Text, the display falls back to the first coding's display, so an empty
            // Coding list makes this index throw.
            return fhirCodeableConcept.Coding[0].Display;
        }
    }

    internal static ParameterCode GetValneviaParameterCode(this CodeableConcept fhirCodeableConcept)
    {
        ParameterCode? resultingCode = null;

        // No loop exits early, so when the codings match several parameter codes, the last match
        // in enumeration order wins.
        foreach (ParameterCode paramCode in EnumUtility<ParameterCode>.GetEnumerable())
        {
            paramCode.GetCodeableConcept().ValneviaCodingList.ForEach(valneviaCoding => fhirCodeableConcept.Coding.ForEach(fhirCoding =>
            {
                if (fhirCoding.System == valneviaCoding.System && fhirCoding.Code == valneviaCoding.Code)
                {
                    resultingCode = paramCode;
                }
            }));
        }

        if (resultingCode is null)
        {
            throw new ArgumentException("Given codeable concept has an unknown code");
        }

        return (ParameterCode)resultingCode;
    }
}
