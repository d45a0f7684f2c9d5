namespace DrataRa.Interfaces.UnitsOfWork.Net.Enum
{
    public enum DeleteUserResult
    {
        UserDeleted,
        UserNotFound,
        UserAlreadyDeleted,
        DbSavingErrors
    };
}
