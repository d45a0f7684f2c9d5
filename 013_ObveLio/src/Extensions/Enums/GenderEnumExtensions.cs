/*
 * Maps gender codes onto FHIR administrative gender: Male and Female map directly, and every other
 * value becomes Other.
 */
using Hl7.Fhir.Model;
using BradeRio;

namespace ObveLio.Extensions.Enums;

internal static class GenderEnumExtensions
{
    internal static AdministrativeGender GetFhirGender(this GenderCode gender)
    {
        return gender switch
        {
            GenderCode.Male => AdministrativeGender.Male,
            GenderCode.Female => AdministrativeGender.Female,
            _ => AdministrativeGender.Other,
        };
    }
}
