/*
 * Groups email, fax and phone numbers as settable strings for COM callers.
 */
namespace ELLERA
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public interface IContactInfo
    {
        string Email { get; set; }

        string Fax { get; set; }

        string Phone { get; set; }

        string Work { get; set; }

        string Mobile { get; set; }
    }
}
