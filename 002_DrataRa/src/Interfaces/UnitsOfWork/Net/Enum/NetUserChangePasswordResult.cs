namespace DrataRa.Interfaces.UnitsOfWork.Net.Enum
{
    public enum NetUserChangePasswordResult
    {
        PasswordChanged,
        UserNotFound,
        PasswordMismatch,
        OldPasswordMissing,
        DbSavingErrors
    }
}
