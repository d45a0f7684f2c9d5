/*
 * Result of IUserUnitOfWork.CheckUserPassword; implicit values make Wrong_Password zero, the
 * default.
 */
namespace SyviVia.Enums
{
    public enum UserLoginResult
    {
        Wrong_Password,
        User_Not_Found,
        Ok
    }
}
