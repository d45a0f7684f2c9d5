namespace DrataRa.Interfaces.UnitsOfWork.Net.Enum
{
    public enum DeleteUserResult
    {
        UserDeleted,
        UserNotFound,
        UserAlreadyDeleted,
        DbSavingErrors,

        // other names of the values above
        DbSavingError = DbSavingErrors,
        Ok = UserDeleted
    };
}
