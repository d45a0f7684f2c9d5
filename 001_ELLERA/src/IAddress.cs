/*
 * Describes a postal address as settable parts plus a read-only FullAddress, for COM callers.
 */
namespace ELLERA
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public interface IAddress 
    {
        string Street { get; set; }

        string City { get; set; }

        string State { get; set; }

        string Postcode { get; set; }

        string Country { get; set; }

        string FullAddress { get; }
    }
}
