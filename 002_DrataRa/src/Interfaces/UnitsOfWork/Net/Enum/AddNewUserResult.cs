namespace DrataRa.Interfaces.UnitsOfWork.Net.Enum
{
    public enum AddNewUserResult
    {
        UserAdded,
        AlreadyExistingUser,
        AlreadyExistingUserButDeleted,
        DbSavingErrors
    };
}
