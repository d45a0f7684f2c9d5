/*
 * Patient record exposed to COM through its interfaces. A Patient is composed of a Name, an
 * Address and a ContactInfo, each created empty along with it, so their parts can be set straight
 * away. FullName and FullAddress are not stored; they are rebuilt by Util.ConcatStringWithSpaces
 * from their parts on each read.
 */
namespace ELLERA
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public class Patient : IPatient
    {
        public int InternalId { get; set; }

        public IName Name { get; set; } = new Name();

        public IAddress Address { get; set; } = new Address();

        public Gender Gender { get; set; }

        /// <summary>
        /// Non-nullable, so an unset birth date reads as DateTime.MinValue.
        /// </summary>
        public DateTime DOB { get; set; }

        public IContactInfo ContactInfo { get; set; } = new ContactInfo();

        public decimal Height { get; set; }

        public decimal Weight { get; set; }

        public Ethnicity Ethnicity { get; set; }

        public Smoking Smoking { get; set; }
    }

    [ComVisible(true)]
    public class Name : IName
    {
        public string Title { get; set; }

        public string First { get; set; }

        public string Middle { get; set; }

        public string Last { get; set; }

        /// <summary>
        /// Parts are joined in a fixed order (title, first, middle, last), recomputed each time it
        /// is read.
        /// </summary>
        public string FullName => Util.ConcatStringWithSpaces(new[] { Title, First, Middle, Last });
    }

    [ComVisible(true)]
    public class Address : IAddress
    {
        public string Street { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Postcode { get; set; }

        public string Country { get; set; }

        /// <summary>
        /// Joined in the order street, city, state, postcode, country.
        /// </summary>
        public string FullAddress => Util.ConcatStringWithSpaces(new[] { Street, City, State, Postcode, Country });
    }

    [ComVisible(true)]
    public class ContactInfo : IContactInfo
    {
        public string Email { get; set; }

        public string Fax { get; set; }

        public string Phone { get; set; }

        public string Work { get; set; }

        public string Mobile { get; set; }
    }
}
