/*
 * Lists the outcomes of deactivating a user, with not-found, already-deactivated and save-failure
 * cases.
 */
namespace DrataRa.Interfaces.UnitsOfWork.Net.Enum
{
    public enum DeactivateUserResult
    {
        UserDeactivated,
        UserNotFound,
        UserAlreadyDeactivated,
        DbSavingErrors
    };
}
