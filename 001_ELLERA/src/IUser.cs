/*
 * Identifies a user by name, numeric id and role.
 */
namespace ELLERA
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public interface IUser
    {
        string UserName { get; set; }

        int UserId { get; set; }

        UserRole UserRole { get; set; }
    }
}
