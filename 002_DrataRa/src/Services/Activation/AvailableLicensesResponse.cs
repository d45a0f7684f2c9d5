/*
 * Declares the result codes of a licence-availability check and the service that performs it.
 * IsLicenseAvailable returns one of these codes together with an optional date.
 */
using IxvaNia.Services.Activation;
using System;
using System.Threading.Tasks;

namespace DrataRa.Services.Activation
{
    public enum AvailableLicensesResponse
    {
        OK,
        EmailNotPresent,
        ProgramIDError,
        LicenseNotAllowed,
        ExpiredLicense,
        UnknownError,
        APIConnectionError,
        InternetConnectionError
    }

    public interface IAvailableLicensesService
    {
        Task<(AvailableLicensesResponse, DateTime?)> IsLicenseAvailable(LicenseTypes licenseType);
    }
}
