/*
 * Lists the outcomes of removing a licence: removed, not present, or save failure.
 */
namespace DrataRa.Interfaces.UnitsOfWork.Net.Enum
{
    public enum RemoveLicenceResult
    {
        LicenseRemoved,
        LicenseNotExists,
        DbSavingErrors
    };
}
