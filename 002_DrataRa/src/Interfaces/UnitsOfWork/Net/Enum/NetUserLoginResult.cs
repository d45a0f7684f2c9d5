/*
 * Lists login outcomes: AccessGranted, or a password, installation, blacklist, user, licence or
 * save failure.
 */
namespace DrataRa.Interfaces.UnitsOfWork.Net.Enum
{
    public enum NetUserLoginResult
    {
        AccessGranted,
        PasswordMismatch,
        TooManyInstallations,
        PcInBlackList,
        UserNotFoundAccessDenied,
        ExpiredLicenceAccessDenied,
        DbSavingErrorAccessDenied
    };
}
