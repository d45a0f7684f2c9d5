/*
 * Extends the BradeRio patient with lists of addresses, phone numbers and emails. It keeps the
 * base single-value fields in step with the first entry of each list. Each getter creates an empty
 * list on first read, and each setter copies element 0 into Address, PhoneNumber or EmailAddress.
 */
using GaltaTia.Utility;

namespace GaltaTia.Models.Patient
{
    public class ValneviaPatient : BradeRio.Patient
    {
        private List<PatientAddress> _patientAddresses;
        private List<string> _phoneNumbers;
        private List<string> _emailList;

        public List<PatientAddress> PatientAddresses
        {
            // Items added through the list the getter returns do not update Address; only
            // assigning a whole list does.
            get => _patientAddresses ??= new List<PatientAddress>();
            set
            {
                _patientAddresses = value;
                // Assigning an empty list leaves the previous Address untouched.
                if (_patientAddresses.Count > 0)
                {
                    var address = _patientAddresses[0];
                    // The format is road, postal code, city, then district in parentheses, then
                    // country code.
                    Address =
                        $"{address.RoadNameAndNumber}, {address.PostalCode} {address.City} ({address.District}), {address.CountryIsoCode}";
                }
            }
        }

        public List<string> PhoneNumbers
        {
            get => _phoneNumbers ??= new List<string>();
            set
            {
                _phoneNumbers = value;
                if (_phoneNumbers.Count > 0)
                {
                    PhoneNumber = _phoneNumbers[0];
                }
            }
        }

        public List<string> EmailList
        {
            get => _emailList ??= new List<string>();
            set
            {
                _emailList = value;
                if (_emailList.Count > 0)
                {
                    EmailAddress = _emailList[0];
                }
            }
        }

        public ValneviaPatient(string patientId)
        {
            // The id passes through Validate.ArgumentNotNull and becomes InteroperabilityId.
            Validate.ArgumentNotNull(patientId);

            InteroperabilityId = patientId;
        }
    }
}
