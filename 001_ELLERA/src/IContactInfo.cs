namespace ELLERA
{
    using System.Runtime.InteropServices;
    using CalroFen.Data;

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
