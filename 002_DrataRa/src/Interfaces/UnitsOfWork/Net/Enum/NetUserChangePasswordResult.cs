/*
 * Lists the outcomes of a password change. The last two members are aliases that share the numeric
 * values of DbSavingErrors and PasswordChanged.
 */
namespace DrataRa.Interfaces.UnitsOfWork.Net.Enum
{
    public enum NetUserChangePasswordResult
    {
        PasswordChanged,
        UserNotFound,
        PasswordMismatch,
        OldPasswordMissing,
        DbSavingErrors,

        // other names of the values above
        DbSavingError = DbSavingErrors,
        Ok = PasswordChanged
    }
}
