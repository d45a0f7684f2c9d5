/*
 * Copies a FHIR Patient field by field into a new ValneviaPatient: id, birth date, phone and email
 * contacts, name, addresses, gender and ethnicity. Ethnicity comes from either a CareConnect
 * string extension or the first coding of a US Core race or ethnicity extension.
 */
using Hl7.Fhir.Model;
using BradeRio;
using ValneviaFHIRShared.Enums;
using GaltaTia.Extensions.Ethnicity;
using GaltaTia.Models.Patient;
using Patient = Hl7.Fhir.Model.Patient;

namespace ObveLio.Extensions.FhirModels;

internal static class PatientExtension
{
    internal static ValneviaPatient GetValneviaPatient(this Patient patient)
    {
        var valneviaPatient = new ValneviaPatient(patient.Id!);
        var dateOfBirth = patient.BirthDateElement.ToDateTimeOffset();
        // Only the calendar date of birth is kept; the time of day and offset are dropped.
        valneviaPatient.DateOfBirth = new DateTime(dateOfBirth.Year, dateOfBirth.Month, dateOfBirth.Day);

        // Telecom entries whose system is not phone or email are ignored.
        foreach (var contactPoint in patient.Telecom)
        {
            var contactPointStr = contactPoint.Value;
            switch (contactPoint.System)
            {
                case ContactPoint.ContactPointSystem.Phone:
                    valneviaPatient.PhoneNumbers.Add(contactPointStr);
                    break;
                case ContactPoint.ContactPointSystem.Email:
                    valneviaPatient.EmailList.Add(contactPointStr);
                    break;
                default:
                    break;
            }
        }

        // Each name overwrites the previous one, so the last name wins; given parts are joined
        // with spaces, so ["X", "Y"] gives "X Y".
        foreach (var humanName in patient.Name)
        {
            valneviaPatient.FirstName = string.Join(" ", humanName.Given);
            valneviaPatient.LastName = humanName.Family;
        }

        foreach (var address in patient.Address)
        {
            valneviaPatient.PatientAddresses.Add(new PatientAddress(string.Join(" ", address.Line), address.PostalCode,
                address.City, address.District, address.State, address.Country));
        }

        // Only male and female set a gender; any other or missing value leaves the patient's
        // gender unchanged.
        switch (patient.Gender)
        {
            case AdministrativeGender.Male:
                valneviaPatient.Gender = GenderCode.Male;
                break;
            case AdministrativeGender.Female:
                valneviaPatient.Gender = GenderCode.Female;
                break;
        }

        // Extensions are applied in order, so when several ethnicity extensions are present, the
        // last readable one decides.
        foreach (var extension in patient.Extension)
        {
            switch (extension.Url)
            {
                case "https://fhir.hl7.org.uk/STU3/CodeSystem/CareConnect-EthnicCategory-1":
                    if (extension.Value is not FhirString fhirString)
                    {
                        continue;
                    }
                    var ethnicityCode = fhirString.Value;
                    valneviaPatient.Ethnicity = ethnicityCode.FromCareConnectString();
                    break;
                case "http://hl7.org/fhir/StructureDefinition/us-core-race":
                case "http://hl7.org/fhir/StructureDefinition/us-core-ethnicity":
                    // Skips a value that is not a CodeableConcept or that has no codings;
                    // otherwise only the first coding's code is used.
                    if (extension.Value is not CodeableConcept fhirCodeableConcept || fhirCodeableConcept.Coding.Count <= 0)
                    {
                        continue;
                    }

                    var ethnicity = fhirCodeableConcept.Coding[0].Code.GetEthnicCodeFromCdcCode();
                    valneviaPatient.Ethnicity = ethnicity;
                    break;
                default:
                    continue;
            }
        }

        return valneviaPatient;
    }
}
