/*
 * Describes a patient as COM callers see it: id, name, address, contacts, gender, birth date,
 * height, weight, ethnicity and smoking status; Util.PopulatePatient fills one from the database.
 */
using System;
using System.Runtime.InteropServices;

namespace ELLERA
{
    [ComVisible(true)]
    public interface IPatient
    {
        int InternalId { get; set; }

        IName Name { get; set; }

        IAddress Address { get; set; }

        Gender Gender { get; set; }

        DateTime DOB { get; set; }

        IContactInfo ContactInfo { get; set; }

        decimal Height { get; set; }

        decimal Weight { get; set; }

        Ethnicity Ethnicity { get; set; }

        Smoking Smoking { get; set; }
    }
}
