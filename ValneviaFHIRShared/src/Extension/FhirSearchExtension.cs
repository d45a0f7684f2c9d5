using BradeRio;
using GaltaTia.Enums;
using GaltaTia.Models.Coding;
using GaltaTia.Models.SearchParam;

namespace ValneviaFHIRShared.Extension;

/// <summary>
/// Valnevia models to FHIR search strings and units
/// </summary>
public static class FhirSearchExtension
{
    /// <summary>
    /// FHIR token search matching any of the concept's codings: system|code,system|code
    /// </summary>
    public static string GetUrlSearchString(this ValneviaCodeableConcept codeableConcept)
    {
        return string.Join(",", codeableConcept.ValneviaCodingList.Select(coding => $"{coding.System}|{coding.Code}"));
    }

    /// <summary>
    /// Search parameter name and value of a patient search
    /// </summary>
    public static KeyValuePair<string, string> GetSearchPair(this PatientSearchParam searchParam)
    {
        return new KeyValuePair<string, string>(searchParam.PatientParameterKey.ToFhirString(), searchParam.GetStringValue());
    }

    /// <summary>
    /// UCUM code of a measure unit (http://unitsofmeasure.org)
    /// </summary>
    public static string ToFhirCode(this MeasureUnitCode measureUnitCode)
    {
        return measureUnitCode switch
        {
            MeasureUnitCode.Years => "a",
            MeasureUnitCode.mcg => "ug",
            MeasureUnitCode.lb => "[lb_av]",
            MeasureUnitCode.inch => "[in_i]",
            MeasureUnitCode.cLm => "cL/min",
            MeasureUnitCode.Lmin => "L/min",
            MeasureUnitCode.BreathsMin => "/min",
            MeasureUnitCode.bpm => "/min",
            MeasureUnitCode.csec => "cs",
            MeasureUnitCode.msec => "ms",
            _ => measureUnitCode.ToCustomString(),
        };
    }
}
