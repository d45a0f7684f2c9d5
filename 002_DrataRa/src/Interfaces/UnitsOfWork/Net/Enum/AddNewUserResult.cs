namespace DrataRa.Interfaces.UnitsOfWork.Net.Enum
{
    public enum AddNewUserResult
    {
        UserAdded,
        AlreadyExistingUser,
        AlreadyExistingUserButDeleted,
        DbSavingErrors,

        // further values the code names
        AlreadyExistingButFailedSaving,

        // other names of the values above
        Ok = UserAdded
    };
}
