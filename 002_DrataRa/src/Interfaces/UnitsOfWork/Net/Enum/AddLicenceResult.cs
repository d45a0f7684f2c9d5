/*
 * Lists the outcomes of adding a licence, including an invalid code and a failed save.
 */
namespace DrataRa.Interfaces.UnitsOfWork.Net.Enum
{
    public enum AddLicenceResult
    {
        LicenseAdded,
        LicenseAlreadyExists,
        NotValidLicenseCode,
        DbSavingErrors
    };
}
