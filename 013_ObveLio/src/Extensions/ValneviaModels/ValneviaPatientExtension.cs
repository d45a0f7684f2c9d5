/*
 * Maps a ValneviaPatient onto a new FHIR Patient, filling id, birth date, contact points, name,
 * addresses, gender and an ethnicity extension in that order. Gender and ethnicity go through enum
 * extension methods.
 */
using Hl7.Fhir.Model;
using BradeRio.Models.Base;
using ObveLio.Extensions.Enums;
using GaltaTia.Models.Patient;
using Patient = Hl7.Fhir.Model.Patient;
using System.Collections.Generic;
using BradeRio;

namespace ObveLio.Extensions.ValneviaModels
{
    internal static class ValneviaPatientExtension
    {
        internal static Patient ConvertToFhirPatient(this ValneviaPatient patient)
        {
            Patient fhirPatient = new Patient();

            // The FHIR Id is set only when an interoperability id exists; otherwise it stays null.
            if(patient.InteroperabilityId != null)
            {
                fhirPatient.Id = patient.InteroperabilityId;
            }

            // Set the birthdate
            fhirPatient.BirthDateElement = new Date(patient.DateOfBirth.Year, patient.DateOfBirth.Month, patient.DateOfBirth.Day);

            // Set telecom contact points
            fhirPatient.Telecom = new List<ContactPoint>();
            // Emails are added before phone numbers, so Telecom keeps that order; the use field is
            // passed as null.
            foreach (var mail in patient.EmailList)
            {
                fhirPatient.Telecom.Add(new ContactPoint(ContactPoint.ContactPointSystem.Email, null, mail));
            }
            foreach (var phone in patient.PhoneNumbers)
            {
                fhirPatient.Telecom.Add(new ContactPoint(ContactPoint.ContactPointSystem.Phone, null, phone));
            }

            // Set name (optional)
            
            if (patient.FirstName!=null && patient.LastName != null)
            {
                // Reached only when both first and last name are present. If either is null, Name
                // is not set at all.
                fhirPatient.Name = new List<HumanName>
                {
                    new HumanName
                    {
                        FamilyElement = new FhirString(patient.LastName),
                        GivenElement = new List<FhirString>
                        {
                            new FhirString(patient.FirstName)
                        }
                    }
                };
            }

            // Set addresses
            fhirPatient.Address = new List<Address>();
            // Every address becomes a physical Address whose single line is the road name and
            // number; the country is the ISO code as stored.
            foreach (var address in patient.PatientAddresses)
            {
                fhirPatient.Address.Add(new Address
                {
                    Type = Address.AddressType.Physical,
                    LineElement = new List<FhirString>
                    {
                        new FhirString(address.RoadNameAndNumber)
                    },
                    PostalCode = address.PostalCode,
                    City = address.City,
                    District = address.District,
                    State = address.State,
                    Country = address.CountryIsoCode
                });
            }

            // Set gender
            fhirPatient.Gender = patient.Gender.GetFhirGender();

            // Set ethnicity as an extension
            fhirPatient.Extension = new List<Extension>
            {
                patient.Ethnicity.GetCareConnectFhirEthnicity()
            };
            // The ethnicity extension is the only entry in Extension.
            return fhirPatient;
        }
    }
}
