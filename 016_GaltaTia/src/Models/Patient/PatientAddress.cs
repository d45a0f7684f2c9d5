/*
 * Plain holder for one postal address. The constructor sets all six fields, and each stays
 * settable afterwards.
 */
namespace GaltaTia.Models.Patient
{
    public class PatientAddress
    {
        /// <summary>
        /// ValneviaPatient builds its single Address text from these fields of the first list
        /// entry, leaving State out.
        /// </summary>
        public PatientAddress(string roadNameAndNumber, string postalCode, string city, string district, string state, string countryIsoCode)
        {
            RoadNameAndNumber = roadNameAndNumber;
            PostalCode = postalCode;
            City = city;
            District = district;
            State = state;
            CountryIsoCode = countryIsoCode;
        }

        public string RoadNameAndNumber { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string District { get; set; }
        public string State { get; set; }
        public string CountryIsoCode { get; set; }
    }
}
