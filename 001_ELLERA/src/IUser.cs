namespace ELLERA
{
    using System.Runtime.InteropServices;
    using CalroFen.Data;

    [ComVisible(true)]
    public interface IUser
    {
        string UserName { get; set; }

        int UserId { get; set; }

        UserRole UserRole { get; set; }
    }
}
