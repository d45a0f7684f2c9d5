/*
 * Decides whether a license can be obtained for this PC. It needs a stored user email and the
 * activation program id, then asks the web API, passing the current interface language. A reply
 * maps to OK or LicenseNotAllowed, both carrying the reply's expiring date. When there is no
 * reply, the failure is classified by probing the API.
 */
using DrataRa.Model.Services;
using IxvaNia.Services.Activation;
using DrataRa.Helper;
using DrataRa.Helpers.Services;
using DrataRa.Helpers;
using DrataRa.Interfaces;
using SyviVia.Enums;

namespace DrataRa.Services.Activation
{
    internal class AvailableLicensesService : IAvailableLicensesService
    {
        private readonly IDesertWebApiService _webApiService;

        public AvailableLicensesService(IDesertWebApiService webApiService)
        {
            _webApiService = webApiService;
        }

        public async Task<(AvailableLicensesResponse, DateTime?)> IsLicenseAvailable(LicenseTypes licenseType)
        {
            string? email = GlobalSettingService.Instance.GetStringSetting(SettingKey.Spirometry_User_Email);

            if (string.IsNullOrEmpty(email))
                return (AvailableLicensesResponse.EmailNotPresent, null);
            
            ProgramId? programId = await ProgramActivationService.Instance.GetProgramIdForActivation();

            if (programId == null)
                return (AvailableLicensesResponse.ProgramIDError, null);
            
            var response = await DrataRaWebApiService.Instance.IsLicenceAvailable(email, programId.Id, LicenseTypes.Spiro,
                                    CultureConfiguration.CurrentChosenLanguage.ToString());

            if (response != null)
            {
                if (response.IsSuccessful)
                    return (AvailableLicensesResponse.OK, response.ExpiringDate);
                    
                return (AvailableLicensesResponse.LicenseNotAllowed, response.ExpiringDate);
            }

            // A null reply means the request failed. If the API still answers the availability
            // probe, the failure is reported as an API error; otherwise it is reported as an
            // internet connection error.
            if (await _webApiService.CheckValneviaSpiroWebApiAvailability())
                return (AvailableLicensesResponse.APIConnectionError, null);
            
            return (AvailableLicensesResponse.InternetConnectionError, null);
        }
    }
}
