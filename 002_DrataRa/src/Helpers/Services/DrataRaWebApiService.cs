/*
 * Wraps every web API call the desktop app makes: activation, startup and login, licensing,
 * firmware and manual downloads, feedback, surveys, analytics, hardware logs and installer
 * updates. Each call goes through one of several lazily built HTTP clients. The V1–V4 clients use
 * a legacy host and a token manager built from stored, encrypted credentials. The V5 and V6
 * clients use the main host and share TokenManagerV2, and SetHttpClientProxy can replace them with
 * proxy-aware copies. Most V5/V6 calls first load stored tokens with TokenExists and run through
 * ExecuteWithTokenRefresh, which refreshes the token on demand or sends the user back to the
 * activation forms. Is2xVersion picks the V5/V6 path or the legacy V1–V4 path in the methods that
 * keep both.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using AutoMapper;
using SyviVia;
using SyviVia.Enums;
using SeltaVel;
using IxvaNia;
using IxvaNia.Models.V5;
using IxvaNia.Services;
using IxvaNia.Services.Model;
using IxvaNia.V1;
using IxvaNia.V2;
using IxvaNia.V3;
using IxvaNia.V3.NET;
using IxvaNia.V4;
using IxvaNia.V5;
using IxvaNia.V5.NET;
using DrataRa.Enums;
using DrataRa.Helper.Utilities;
using DrataRa.Interfaces;
using DrataRa.Models.Device;
using DrataRa.Services;
using DrataRa.Services.Activation;
using DrataRa.Services.RFIDTurbine;
using DrataRa.ViewModels;
using DrataRa.ViewModels.Activation;
using IxvaNia.Models.V1;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;
using System.Security.Policy;
using ValneviaSecurity;
using System.Text;
using System.Reflection;
using DrataRa.Helper;
using IxvaNia.Models.V2;
using StartupRequest = IxvaNia.V5.StartupRequest;
using StartupResponse = IxvaNia.V5.StartupResponse;
using Platform = IxvaNia.V5.Platform;
using NotificationsResponse = IxvaNia.V5.NotificationsResponse;
using LicenseTypes = IxvaNia.Services.Activation.LicenseTypes;
using StartupResult = IxvaNia.StartupResult;
using IDesertWebApiService = DrataRa.Interfaces.IDesertWebApiService;
using LoginRequest = IxvaNia.V5.LoginRequest;
using LoginResponse = IxvaNia.V5.LoginResponse;
using FirmwareRequest = IxvaNia.V1.FirmwareRequest;
using FirmwareResponse = IxvaNia.V1.FirmwareResponse;
using AnalyticsResponseV4 = IxvaNia.V4.AnalyticsResponseV4;
using ConfigurationDDSResponse = IxvaNia.V5.ConfigurationDDSResponse;
using ConfigurationResponse = IxvaNia.V5.ConfigurationResponse;
using FeedbackResponse = IxvaNia.V1.FeedbackResponse;
using InstantSurveyGetRequestV3 = IxvaNia.V3.InstantSurveyGetRequestV3;
using InstantSurveyGetResponseV3 = IxvaNia.V3.InstantSurveyGetResponseV3;
using InstantSurveySendRequestV3 = IxvaNia.V3.InstantSurveySendRequestV3;
using InstantSurveySendResponseV3 = IxvaNia.V3.InstantSurveySendResponseV3;
using PlatinumResponse = IxvaNia.V5.PlatinumResponse;
using SurveySendElement = IxvaNia.V3.SurveySendElement;
using SwitchVersionResponse = IxvaNia.Models.V5.SwitchVersionResponse;
using UpdateResponse = IxvaNia.V5.UpdateResponse;
using VersionResponse = IxvaNia.V1.VersionResponse;

namespace DrataRa.Helpers.Services
{
    public class DrataRaWebApiService : IDesertWebApiService
    {
        /// <summary>
        /// Key for the stored access and refresh tokens: TokenExists decrypts with it and
        /// TryToRefreshToken encrypts with it, so both must keep the same value or saved tokens can
        /// no longer be read.
        /// </summary>
        private const string EncryptionKey = "<ENCRYPTION_KEY>";
        /// <summary>
        /// Used only by the TokenManager getter, to decrypt the two halves of the stored legacy
        /// credential setting.
        /// </summary>
        private const string DecryptingKey = "<DECRYPTING_KEY>";
        /// <summary>
        /// Starts true, so the V5/V6 branches run; the legacy V1–V4 branches in Initialize,
        /// SwitchVersion, GetFirmwares and the other two-path methods run only when it is false.
        /// </summary>
        private bool Is2xVersion { get; set; } = true; // If false, will try 1x
        // The maker's servers; the setting DRATARA_WEBAPI_URL (e.g. http://127.0.0.1:5391, the stand-in stubs/ValneviaWebApi) points both at another one
        private static string ApiHost => Environment.GetEnvironmentVariable("DRATARA_WEBAPI_URL")?.TrimEnd('/') ?? "https://api.service.example";
        private static string LegacyHost => Environment.GetEnvironmentVariable("DRATARA_WEBAPI_URL")?.TrimEnd('/') ?? "https://legacy.service.example";

        #region Singleton

        /// <summary>
        /// Cached instance behind Instance; it stays null until the first access.
        /// </summary>
        private static DrataRaWebApiService _instance;

        internal static DrataRaWebApiService Instance
        {
            get
            {
                // The first access resolves the service from DrataRaDependencyInjector and caches
                // it; every later access returns that same object.
                return _instance ?? (_instance = DrataRaDependencyInjector.Instance.Resolve<DrataRaWebApiService>());
            }
        }

        #endregion Singleton
        #region Version 1.x HTTP Client

        private ValneviaSpiroClient _client;
        /// <summary>
        /// Legacy V1 client, built on first use. Building it reads TokenManager, so the first
        /// access also decrypts the stored legacy credentials.
        /// </summary>
        private ValneviaSpiroClient HttpClient
        {
            get => _client ?? (_client = new ValneviaSpiroClient(TokenManager, $"{LegacyHost}/corewebapi/v1/"));
            set => _client = value;
        }

        #endregion Version 1.x HTTP Client
        #region Version 2.x HTTP Client

        private ValneviaSpiroClient _clientV2;
        /// <summary>
        /// V2, V3 and V4 follow the same lazy pattern and differ only in the version segment of
        /// their legacy base URL.
        /// </summary>
        private ValneviaSpiroClient HttpClientV2
        {
            get => _clientV2 ?? (_clientV2 = new ValneviaSpiroClient(TokenManager, $"{LegacyHost}/corewebapi/v2/"));
            set => _clientV2 = value;
        }
        #endregion Version 2.x HTTP Client
        #region Version 3.x HTTP Client

        private ValneviaSpiroClient _clientV3;
        private ValneviaSpiroClient HttpClientV3
        {
            get => _clientV3 ?? (_clientV3 = new ValneviaSpiroClient(TokenManager, $"{LegacyHost}/corewebapi/v3/"));
            set => _clientV3 = value;
        }

        #endregion Version 3.x HTTP Client
        #region Version 4.x HTTP Client

        private ValneviaSpiroClient _clientV4;
        private ValneviaSpiroClient HttpClientV4
        {
            get => _clientV4 ?? (_clientV4 = new ValneviaSpiroClient(TokenManager, $"{LegacyHost}/corewebapi/v4/"));
            set => _clientV4 = value;
        }

        #endregion Version 4.x HTTP Client
        #region Version 5.x HTTP Client

        private ValneviaSpiroClientV2 _clientV5;
        /// <summary>
        /// Direct V5 client on the "2.x" route. Every V5 call below uses it only when
        /// _httpClientProxyV5 is null.
        /// </summary>
        public ValneviaSpiroClientV2 HttpClientV5
        {
            get => _clientV5 ?? (_clientV5 = CreateValneviaSpiroClientV2($"{ApiHost}/api/apps/desktop/2.x/"));
            set => _clientV5 = value;
        }

        /// <summary>
        /// Proxy-aware V5 client set by SetHttpClientProxy. When it is not null, each V5 call
        /// prefers it over HttpClientV5.
        /// </summary>
        private ValneviaSpiroClientV2 _httpClientProxyV5 = null;

        /// <summary>
        /// Builds proxy-aware V5 and V6 clients around the given handler, or clears both when the
        /// handler is null, so later calls fall back to the lazily built direct clients. Both
        /// clients are configured with TokenManagerV2, the same token manager the direct clients
        /// use.
        /// </summary>
        public void SetHttpClientProxy(HttpClientHandler httpHandler)
        {
            if (httpHandler != null)
            {
                ValneviaSpiroClientV2Configuration valneviaSpiroClientV2Configuration = new ValneviaSpiroClientV2Configuration()
                {
                    TokenManager = TokenManagerV2,
                    BaseUrl = $"{ApiHost}/api/apps/desktop/2.x/",
                    CallingSoftwareVersion = VersionUtility.ProductVersionNumber(),
                    CallingSoftwareLocale = ((CultureInfo)CultureConfiguration.CurrentChosenLanguage).Name
                };
                // _isInternalUsage holds the value last stored by CreateValneviaSpiroClientV2. It
                // is false if no direct V5/V6 client has been created yet.
                _httpClientProxyV5 = new ValneviaSpiroClientV2(valneviaSpiroClientV2Configuration, httpHandler, true, _isInternalUsage);
                // The same configuration object is reused: its BaseUrl is switched to the "old"
                // route only after the V5 proxy has been constructed, and the V6 proxy is then
                // built from it.
                valneviaSpiroClientV2Configuration.BaseUrl = $"{ApiHost}/api/apps/desktop/old/";
                _httpClientProxyV6 = new ValneviaSpiroClientV2(valneviaSpiroClientV2Configuration, httpHandler, true, _isInternalUsage);
            }
            else
            {
                // Clearing both proxies sends every later call back to HttpClientV5 and
                // HttpClientV6.
                _httpClientProxyV5 = null;
                _httpClientProxyV6 = null;
            }
        }
        #endregion Version 5.x HTTP Client
        #region Version 6.x HTTP Client

        /// <summary>
        /// Proxy-aware counterpart of HttpClientV6. Firmware, feedback, survey, manual, analytics,
        /// active-user and health-check calls prefer it when it is set.
        /// </summary>
        private ValneviaSpiroClientV2 _httpClientProxyV6 = null;

        private ValneviaSpiroClientV2 _clientV6;
        public ValneviaSpiroClientV2 HttpClientV6
        {
            // The V6 client differs from V5 only in its base route, "old" instead of "2.x", and
            // otherwise shares the token manager and calling-software headers.
            get => _clientV6 ?? (_clientV6 = CreateValneviaSpiroClientV2($"{ApiHost}/api/apps/desktop/old/"));
            set => _clientV6 = value;
        }

        #endregion Version 6.x HTTP Client
        #region Token Manager

        ValneviaSpiroTokenManager _tokenManager;
        ValneviaSpiroTokenManager TokenManager
        {
            get
            {
                if (_tokenManager == null)
                {
                    // The setting must hold two encrypted parts joined by the underscore run. Part
                    // 0 is the user and part 1 the password; if no separator is present, reading
                    // index 1 throws.
                    var decrypted = Regex.Split(GlobalSettingService.Instance.GetStringSetting(SettingKey.ID_3xKey), "_____________");
                    var userEncrypted = decrypted[0];
                    var user = ValneviaEncrypter.Decrypt(userEncrypted, DecryptingKey);
                    var passwordEncrypted = decrypted[1];
                    var password = ValneviaEncrypter.Decrypt(passwordEncrypted, DecryptingKey);
                    // Built once. Every V1–V4 client is constructed with this same instance, so
                    // they all share its identity endpoint and credentials.
                    _tokenManager = new ValneviaSpiroTokenManager($"{LegacyHost}/identityauth/", user, password, "<CLIENT_ID>");
                }
                return _tokenManager;
            }
        }

        /// <summary>
        /// Internal-account flag captured by CreateValneviaSpiroClientV2 and reused by
        /// SetHttpClientProxy for the proxy clients.
        /// </summary>
        bool _isInternalUsage;

        #endregion Token Manager
        #region Token Manager V2

        private ValneviaSpiroTokenManagerV2 _tokenManagerV2;
        /// <summary>
        /// Single V2 token manager, built on first access on the "2.x" route. Software version and
        /// locale are read at that moment, so a later language change does not alter them. Every
        /// V5/V6 client here is configured with this instance, so tokens written to it by
        /// TokenExists or a refresh apply to all of them.
        /// </summary>
        public ValneviaSpiroTokenManagerV2 TokenManagerV2 => _tokenManagerV2 ?? (_tokenManagerV2 = new ValneviaSpiroTokenManagerV2(new ValneviaSpiroTokenManagerV2Configuration($"{ApiHost}/api/apps/desktop/2.x/")
        {
            CallingSoftwareVersion = VersionUtility.ProductVersionNumber(),
            CallingSoftwareLocale = ((CultureInfo)CultureConfiguration.CurrentChosenLanguage).Name
        }));

        #endregion Token Manager V2
        #region Main Logic

        /// <summary>
        /// Call this method in Initialization as a preparation task for the next calls to Desert API.
        /// It is not a regular call to web service.
        /// </summary>
        /// <returns></returns>
        internal async Task Initialize()
        {
            // On the 2.x path no network token request is made here: headers are prepared and any
            // stored tokens are loaded. The legacy path instead fetches a token from the legacy
            // identity endpoint.
            if (Is2xVersion)
            {
                TokenManagerV2.FillHeaders();
                await TokenExists();
            }
            else
            {
                await TokenManager.GetToken();
            }
        }

        /// <summary>
        /// Check if the user has confirmed their Email and Activation Code
        /// </summary>
        /// <returns></returns>
        public async Task<bool> CheckActivationCode(string programIdForActivation, string activationCode)
        {
            SeltaVel.ValneviaLogger.WriteDebugLog("Entering CheckActivationCode Methods...");

            var platform = new Platform();

            StartupResponse response;
            try
            {
                // Any exception from the startup call is swallowed and treated like a null
                // response, so this method returns false instead of throwing.
                response = await GetStartupResponse(programIdForActivation, activationCode, platform);
            }
            catch
            {
                response = null;
            }

            if (response == null)
            {
                ValneviaLogger.WriteDebugLog("GetStartupResponse() - Response NULL");
                return false;
            }

            //Update MyVALNEVIALastConnection date setting
            if (response.StartupResult == StartupResult.OK)
            {
                UpdateMyValneviaLastConnectionDate();
                UpdatePlatinumExpirationDate(response.ExpiresAt);
            }

            // This result hands the decision to the offline activation check and returns before
            // features, promotions or notifications are processed.
            if (response.StartupResult == StartupResult.NokButMayBeOfflineActivation)
            {
                return await ProgramActivationService.Instance.CheckActivationCode(activationCode);
            }

            // Runs for every non-null response that is not the offline case, including non-OK
            // results. Only OK results update the last-connection and platinum dates above.
            VersionUtility.SetVersionAndFeatures(response.ExpiresAt, response.Features.ToArray(), response.AvailableFeatures.ToArray());

            ProgramActivationService.CheckIfAdvertisementMustBeShown(response.PromotionalMessage);

            // Notifications are routed by their Type string: "manual" and "firmware" raise their
            // own events, and any other type is ignored.
            if (response.Notifications != null && response.Notifications.Count > 0)
            {
                response.Notifications.ForEach(
                    notification =>
                    {
                        if (notification.Type == "manual")
                        {
                            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.AvailableNewManual, notification);
                        }
                        else if (notification.Type == "firmware")
                        {
                            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.AvailableNewFirmware, notification);
                        }
                    }
                );
            }

            ValneviaLogger.WriteDebugLog("Response message: " + response.Message);

            // Success needs both an empty message and a non-null activation code. For example, an
            // OK response with Message "expired" returns false even though the dates were updated
            // above.
            return string.IsNullOrEmpty(response.Message) && response.ActivationCode != null;
        }

        /// <summary>
        /// Check if all VALNEVIA Spiro Webaapi Dependencies are available,
        /// </summary>
        /// <returns></returns>
        public async Task<bool> CheckValneviaSpiroWebApiAvailability()
        {
            SeltaVel.ValneviaLogger.WriteDebugLog("Entering CheckValneviaSpiroWebApiAvailability Methods...");

            //Auth, DB dependencies
            return await GetHealthCheckAsync();
        }
        /// <summary>
        /// Returns true only for an IPStatus.Success reply. Timeouts and other statuses give false,
        /// and any exception, such as an unresolvable host, is caught and also gives false.
        /// </summary>
        internal async Task<Boolean> Ping(string urlToCheck)
        {
            using (Ping pinger = new Ping())
            {
                try
                {
                    PingReply reply = await pinger.SendPingAsync(urlToCheck);

                    return reply.Status == IPStatus.Success ? true : false;
                }
                catch (Exception)
                {
                    // Discard PingExceptions
                }
                return false;
            }
        }

        #region Get Json methods - Activation


        /// <summary>
        /// The four activation helpers below all go straight to the legacy V2 client, without
        /// Is2xVersion branching or token-refresh handling.
        /// </summary>
        internal Task<ActivationResponse> GetPasswordResponse(string UserEmail, string ActivationCode, string programId, string Lang)
        {
            var request = new CheckEmailActivationRequestV2(UserEmail, ActivationCode, programId, Lang);
            return HttpClientV2.CheckEmailPasswordResponse(request);
        }

        internal Task<ActivationResponse> GetActivationResponse(string email, string programIdAct, string Lang)
        {
            var request = new ActivationRequestV2(email, programIdAct, Lang);
            return HttpClientV2.SendActivationRequest(request);
        }

        internal Task<ActivationResponse> GetActivationEmailResend(string email, string programIdAct, string Lang)
        {
            // Reuses the email/activation request type with an empty activation code, because only
            // the email and program are needed for a resend.
            var request = new CheckEmailActivationRequestV2(email, "", programIdAct, Lang);
            return HttpClientV2.SendResendEmailRequest(request);
        }

        internal Task<LicenseAvailableResponse> IsLicenceAvailable(string email, string programIdAct, LicenseTypes licenseType, string Lang)
        {
            var request = new LicenseAvailableRequest(email, programIdAct, licenseType, Lang);
            return HttpClientV2.IsLicenseAvailable(request);
        }

        #endregion

        #region Version 2

        /// <summary>
        /// Send error traces to Web API
        /// </summary>
        /// <param name="e"></param>
        internal async Task<ApplicationErrorResponse> SendErrorToWebApi(Exception e)
        {
            // Looks up the saved email and the activation program id, then delegates to the
            // overload that sends and queues.
            var (email, programId) = await GetEmailAndProgramId();

            var errorRequest = new ApplicationErrorRequest(e, email, programId);

            return await SendErrorToWebApi(errorRequest);
        }
        /// <summary>
        /// Send error traces to Web API cfrom requests
        /// </summary>
        /// <param name="errorRequest"> Built request</param>
        internal async Task<ApplicationErrorResponse> SendErrorToWebApi(ApplicationErrorRequest errorRequest, bool manageError = true)
        {
            // Error reports always use the legacy V1 client, whatever Is2xVersion holds.
            var errorResponse = await HttpClient.SendError(errorRequest);

            if (errorResponse == null || !errorResponse.Saved)
            {
                // A null response or one not marked Saved counts as a failure. With manageError
                // true the request is written to the pending-errors file; with false it is
                // dropped. The response, possibly null, is returned either way.
                if (manageError)
                    PendingErrorsUtility.AddErrorToFile(errorRequest);
            }

            return errorResponse;
        }

        public Task<IxvaNia.V1.ActivationResponse> RequestLicenseActivation(string userEmail, string programIdAct, string licenseCode, string lang)
        {
            var request = new LicenseActivationRequest(userEmail, programIdAct, licenseCode, lang);

            // PC name, OS and system model are copied from the local system info onto the request
            // before it is sent.
            var systemInfo = new SystemInfoService().GetSystemInfo();

            request.PCName = systemInfo.PCName;
            request.OS = systemInfo.OperatingSystem;
            request.SystemModel = systemInfo.SystemModel;

            return HttpClientV2.RequestLicenseActivation(request);
        }


        /// <summary>
        /// Gets the needed email (for treatments) and programId (studies)
        /// </summary>
        /// <returns></returns>
        private async Task<(string email, string programId)> GetEmailAndProgramId()
        {
            string email;
            //Gets the saved email
            email = SettingService.GetString(SettingKey.Spirometry_User_Email);

            //Gets the registered program against Cloud this onw (not all study program)
            var programId = (await ProgramActivationService.Instance.GetProgramIdForActivation()).Id;

            return (email, programId);
        }

        private string GetVALNEVIASpiroVersion()
        {
            // Product name and version with " WIN" appended; SendAnalyticsAsync sends this as the
            // request's UserName.
            return VersionUtility.GetProductNameAndVersion() + " WIN";
        }

        private static string GetAnalyticsGUID()
        {
            // The analytics id is created once and persisted. The save is started without
            // awaiting, and the new value is returned at once, so the first caller gets the same
            // id that later calls read back.
            var guid = SettingService.GetString(SettingKey.AnalyticsGuid);
            if (string.IsNullOrEmpty(guid))
            {
                guid = Guid.NewGuid().ToString();
                SettingService.UpdateSettingAsync(SettingKey.AnalyticsGuid, false, guid);
            }
            return guid;
        }

        /// <summary>
        /// Gets the login response: means,168hs token
        /// </summary>
        /// <returns></returns>
        internal async Task<LoginResponse> GetLoginResponse(string username, string password)
        {
            // This dummy call is to refresh the token before StartupRequest
            TokenManagerV2.Token.is_valid = true;
            TokenManagerV2.Token.access_token = "xxxx";

            var request = new LoginRequest(username, password);

            // The login call is not wrapped in ExecuteWithTokenRefresh, so a token failure here is
            // returned to the caller as is. The proxy client is used when one is set.
            if (_httpClientProxyV5 != null)
            {
                return await _httpClientProxyV5.SendLoginRequestAsync(request);
            }
            else
            {
                return await HttpClientV5.SendLoginRequestAsync(request);
            }
        }

        /// <summary>
        /// Sends an ArtiQ quality request asynchronously.
        /// </summary>
        /// <param name="request">The request containing the quality data.</param>
        /// <returns>A task representing the asynchronous operation, with an ArtiQ01QCGResponse result.</returns>

        public async Task<ArtiQ01QCGResponse> SendArtiqQualityRequestAsync(ArtiQ01QCGBaseRequest request)
        {
            // Stored tokens are loaded into TokenManagerV2 before the call, so the request starts
            // with the last saved access token.
            await TokenExists();

            // Full URL built from the current host, so the request follows the DRATARA_WEBAPI_URL
            // override like the clients' base URLs.
            var apiUrl = $"{ApiHost}/api/apps/desktop/2.x/artiq/quality-control";

            // A null or NeedRefreshToken result triggers one refresh and one retry.
            return await ExecuteWithTokenRefresh(async () =>
            {
                if (_httpClientProxyV5 != null)
                {
                    return await _httpClientProxyV5.SendArtiqQualityRequestAsync(apiUrl, request);
                }
                else
                {
                    return await HttpClientV5.SendArtiqQualityRequestAsync(apiUrl, request);
                }
            }, TryToRefreshToken);
        }

        /// <summary>
        /// Sends an ArtiQ 0.1 interpretation request asynchronously.
        /// </summary>
        /// <param name="request">The request containing the interpretation data.</param>
        /// <returns>A task representing the asynchronous operation, with an ArtiQ01InterpretationResponse result.</returns>
        public async Task<ArtiQ01InterpretationResponse> SendArtiqInterpretationRequestAsync(ArtiQ01InterpretationRequest request)
        {
            await TokenExists();

            // Same flow as the quality request, aimed at the pft-report route.
            var apiUrl = $"{ApiHost}/api/apps/desktop/2.x/artiq/pft-report";

            return await ExecuteWithTokenRefresh(async () =>
            {
                if (_httpClientProxyV5 != null)
                {
                    return await _httpClientProxyV5.SendArtiqInterpretationRequestAsync(apiUrl, request);
                }
                else
                {
                    return await HttpClientV5.SendArtiqInterpretationRequestAsync(apiUrl, request);
                }
            }, TryToRefreshToken);
        }

        /// <summary>
        /// Create a Omnidoc session request
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<OmnidocCreateSessionResponse> SendOmnidocRequestAsync(OmnidocCreateSessionRequest request)
        {
            // Loads stored tokens, then sends with one refresh-and-retry, preferring the proxy
            // client.
            await TokenExists();

            return await ExecuteWithTokenRefresh(async () =>
            {
                if (_httpClientProxyV5 != null)
                {
                    return await _httpClientProxyV5.SendOmnidocRequestAsync(request);
                }
                else
                {
                    return await HttpClientV5.SendOmnidocRequestAsync(request);
                }
            }, TryToRefreshToken);
        }

        /// <summary>
        /// Gets and saves Token. Gets token Response from startup and saves info in TokenManager
        /// </summary>
        /// <returns></returns>
        internal async Task<StartupResponse> GetStartupResponse(string programIdForActivation, string activationCode, Platform platform, string userName = "", string password = "")
        {
            // Credentials are set on the shared token manager only when both are non-blank.
            // Otherwise whatever username and password it already holds stay in place for a later
            // refresh or login.
            if(!string.IsNullOrWhiteSpace(userName) && !string.IsNullOrWhiteSpace(password))
            {
                TokenManagerV2.Username = userName;
                TokenManagerV2.Password = password;
            }
            await TokenExists();

            // The request carries the program id, activation code and local platform data, and
            // goes through the refresh wrapper like the other V5 calls.
            var request = new StartupRequest(programIdForActivation, activationCode, platform);
            return await ExecuteWithTokenRefresh(async () =>
            {
                if (_httpClientProxyV5 != null)
                {
                    return await _httpClientProxyV5.SendStartupRequestAsync(request);
                }
                else
                {
                    return await HttpClientV5.SendStartupRequestAsync(request);
                }
            }, TryToRefreshToken);
        }

        public async Task<bool> DeleteRefreshToken(string refreshToken = null)
        {
            await TokenExists();
            // Without an argument, the refresh token currently held by TokenManagerV2 is the one
            // deleted, which is the one TokenExists just loaded from settings if any were stored.
            var request = new DeleteRefreshTokenRequest()
            {
                RefreshToken = refreshToken != null ? refreshToken : TokenManagerV2.Token.refresh_token
            };
            var response = await ExecuteWithTokenRefresh(async () =>
            {
                if (_httpClientProxyV5 != null)
                {
                    return await _httpClientProxyV5.DeleteRefreshTokenAsync(request);
                }
                else
                {
                    return await HttpClientV5.DeleteRefreshTokenAsync(request);
                }
            }, TryToRefreshToken);
            // True only when a response arrived and its ErrorMessage is empty.
            return response != null && string.IsNullOrEmpty(response.ErrorMessage);
        }

        internal async Task<PlatinumResponse> ActivatePlatinum(string licenseNumber, string programId)
        {
            // Sends with whatever token TokenManagerV2 currently holds; stored tokens are not
            // reloaded first.
            var request = new PlatinumRequest(licenseNumber, programId);
            return await ExecuteWithTokenRefresh(async () =>
                {
                    if (_httpClientProxyV5 != null)
                    {
                        return await _httpClientProxyV5.SendPlatinumRequestAsync(request);
                    }
                    else
                    {
                        return await HttpClientV5.SendPlatinumRequestAsync(request);
                    }
                }, TryToRefreshToken);
        }

        internal async Task<SwitchVersionResponse> SwitchVersion()
        {
            if (Is2xVersion)
            {
                // The 2.x path sends a fixed request through the V5 client with refresh handling.
                // The legacy path below needs a saved email and returns null without one.
                var request5 = new IxvaNia.V5.SwitchVersionRequest(2);

                return await ExecuteWithTokenRefresh(async () =>
                {
                    if (_httpClientProxyV5 != null)
                    {
                        return await _httpClientProxyV5.SwitchVersionAsync(request5);
                    }
                    else
                    {
                        return await HttpClientV5.SwitchVersionAsync(request5);
                    }
                }, TryToRefreshToken);
            }

            var email = SettingService.GetString(SettingKey.Spirometry_User_Email);
            if (string.IsNullOrEmpty(email))
                return null;

            var request = new IxvaNia.V5.NET.SwitchVersionRequest(email);

            var responseNet = await HttpClient.SwitchSoftwareVersion(request);

            var response = new SwitchVersionResponse();
            // The legacy .NET response is copied field by field into the V5 model, so callers see
            // one response type on both paths.
            MapperUtility.Map(responseNet, response);

            return response;
        }


        /// <summary>
        /// Requests the Configuration
        /// </summary>
        /// <returns>All the downloaded configuration</returns>
        internal async Task<ConfigurationResponse> GetConfigurationAsync()
        {
            // Configuration and DDS configuration are V5-only calls with no legacy branch, and
            // both prefer the proxy client.
            return await ExecuteWithTokenRefresh(async () =>
            {
                if (_httpClientProxyV5 != null)
                {
                    return await _httpClientProxyV5.GetConfigurationAsync();
                }
                else
                {
                    return await HttpClientV5.GetConfigurationAsync();
                }
            }, TryToRefreshToken);
        }

        internal async Task<ConfigurationDDSResponse> GetDDSConfigurationAsync()
        {
            return await ExecuteWithTokenRefresh(async () =>
            {
                if (_httpClientProxyV5 != null)
                {
                    return await _httpClientProxyV5.GetDDSConfigurationAsync();
                }
                else
                {
                    return await HttpClientV5.GetDDSConfigurationAsync();
                }
            }, TryToRefreshToken);
        }

        /// <summary>
        /// Gets all firmwares from Webapi. In case of searching for application updates, put devicePid_Hex, deviceType and serialNumber null.
        /// </summary>
        /// <param name="devicePid_Hex">Device PID</param>
        /// <param name="deviceCodProt">devicePid_Hex transformed to int32</param>
        /// <param name="deviceType">Device ID (Device enum)</param>
        /// <param name="serialNumber">Device's serial number</param>
        /// <returns></returns>
        internal async Task<IEnumerable<FirmwareResponse>> GetFirmwares(string devicePid_Hex, int? deviceCodProt, string deviceType, string serialNumber)
        {
            if (Is2xVersion)
            {
                // The 2.x request carries all four device fields. When all are null, as the
                // summary describes for application-update searches, the same route still answers.
                var request5 = new IxvaNia.V1.FirmwareRequest()
                {
                    DevicePid_Hex = devicePid_Hex,
                    DeviceCodProt = deviceCodProt,
                    DeviceType = deviceType,
                    SerialNumber = serialNumber
                };
                // Goes to the V6 ("old") route. GetNeedRefreshToken inspects only the first
                // firmware in the returned list, so an empty list never triggers a refresh.
                return await ExecuteWithTokenRefresh(async () =>
                {
                    if (_httpClientProxyV6 != null)
                    {
                        return await _httpClientProxyV6.GetFirmwaresAsync(request5);
                    }
                    else
                    {
                        return await HttpClientV6.GetFirmwaresAsync(request5);
                    }
                }, TryToRefreshToken);
            }

            // The legacy request carries only the PID and protocol code; device type and serial
            // number are not sent on this path.
            var request = new IxvaNia.V1.NET.FirmwareRequest()
            {
                DevicePid_Hex = devicePid_Hex,
                DeviceCodProt = deviceCodProt,
            };

            var responseNet = await HttpClient.GetFirmwares(request);

            List<FirmwareResponse> objectToReturn = new List<FirmwareResponse>();

            // Each legacy firmware is mapped into a new V1 FirmwareResponse, so both paths return
            // the same element type.
            responseNet.ToList().ForEach(
                (f) =>
                {
                    var firmware = new FirmwareResponse();
                    objectToReturn.Add(MapperUtility.Map(f, firmware));
                }
            );

            return objectToReturn;
        }

        /// <summary>
        /// Sends feedback to webapi
        /// </summary>
        /// <param name="feedbackText"></param>
        /// <returns></returns>
        internal async Task<FeedbackResponse> SendFeedback(MainUserControlEnum mainEnum, string feedbackText, int rating)
        {
            // Version, OS and system model are gathered before branching, so both paths send
            // identical data.
            string softwareVersion = VersionUtility.ProductVersionComplete();
            var systemInfo = new SystemInfoService().GetSystemInfo();
            string os = systemInfo.OperatingSystem;
            string systemModel = systemInfo.SystemModel;

            if (Is2xVersion)
            {
                // The two dash strings and the trailing 0 are fixed values passed in every
                // feedback request, on both paths.
                var request5 = new IxvaNia.V3.FeedbackRequestV3((int)mainEnum, true, feedbackText, "-----", "-----", rating, softwareVersion, os, systemModel, 0);
                return await ExecuteWithTokenRefresh(async () =>
                {
                    if (_httpClientProxyV6 != null)
                    {
                        return await _httpClientProxyV6.SendFeedbackAsync(request5);
                    }
                    else
                    {
                        return await HttpClientV6.SendFeedbackAsync(request5);
                    }
                }, TryToRefreshToken);
            }

            var request = new IxvaNia.V3.NET.FeedbackRequestV3((int)mainEnum, true, feedbackText, "-----", "-----", rating, softwareVersion, os, systemModel, 0);
            var responseNet = await HttpClientV3.SendFeedback(request);

            var response = new FeedbackResponse();
            MapperUtility.Map(responseNet, response);
            return response;
        }

        /// <summary>
        /// Asks for the configured instant survey
        /// </summary>
        /// <returns></returns>
        internal async Task<InstantSurveyGetResponseV3> AskForInstantSurvey()
        {
            // The version is sent without its build part. Country is the three-letter ISO code of
            // the current Windows region, for example "ESP" for Spain, and the remaining postpone
            // count comes from the user setting.
            string swVer = VersionUtility.ProductVersionComplete(withBuild: false);
            var (email, programId) = await GetEmailAndProgramId();
            var country = RegionInfo.CurrentRegion.ThreeLetterISORegionName;

            var remainingPostpones = UserService.Instance.GetSingleIntegerSetting(SettingKey.ID_InstantSurveyPostpones);

            if (Is2xVersion)
            {
                var request5 = new InstantSurveyGetRequestV3(swVer, programId, email, CultureConfiguration.CurrentChosenLanguage.ToString(), remainingPostpones, country);

                // The survey request goes to the V6 route with refresh handling and prefers the
                // proxy client.
                return await ExecuteWithTokenRefresh(async () =>
                {
                    if (_httpClientProxyV6 != null)
                    {
                        return await _httpClientProxyV6.AskForInstantSurveyAsync(request5);
                    }
                    else
                    {
                        return await HttpClientV6.AskForInstantSurveyAsync(request5);
                    }
                }, TryToRefreshToken);
            }

            var request = new IxvaNia.V3.NET.InstantSurveyGetRequestV3(swVer, programId, email, CultureConfiguration.CurrentChosenLanguage.ToString(), remainingPostpones, country);

            var responseNet = await HttpClientV3.AskForInstantSurvey(request);

            var response = new InstantSurveyGetResponseV3();
            MapperUtility.Map(responseNet, response);

            return response;
        }

        /// <summary>
        /// Sending the instant survey answers
        /// </summary>
        /// <param name="answers"></param>
        /// <returns></returns>
        internal async Task<InstantSurveySendResponseV3> SendInstantSurvey(List<SurveySendElement> answers)
        {
            string swVer = VersionUtility.ProductVersionComplete(withBuild: false);

            var (email, programId) = await GetEmailAndProgramId();

            if (Is2xVersion)
            {
                var request5 = new InstantSurveySendRequestV3(swVer, programId, email, answers);

                return await ExecuteWithTokenRefresh(async () =>
                {
                    if (_httpClientProxyV6 != null)
                    {
                        return await _httpClientProxyV6.SendInstantSurveyAsync(request5);
                    }
                    else
                    {
                        return await HttpClientV6.SendInstantSurveyAsync(request5);
                    }
                }, TryToRefreshToken);
            }

            // The legacy path converts each answer into the .NET element type. The constructor
            // takes QuestionId and Text, and MapperUtility copies the remaining fields.
            var answersToSend = new List<IxvaNia.V3.NET.SurveySendElement>();
            answers.ForEach(
                (a) =>
                {
                    var item = new IxvaNia.V3.NET.SurveySendElement(a.QuestionId, a.Text);
                    MapperUtility.Map(a, item);
                    answersToSend.Add(item);
                }
            );

            var request = new IxvaNia.V3.NET.InstantSurveySendRequestV3(swVer, programId, email, answersToSend);

            var responseNet =
                await HttpClientV3.SendInstantSurvey(request);

            var response = new InstantSurveySendResponseV3();
            MapperUtility.Map(responseNet, response);

            return response;
        }

        /// <summary>
        /// Gets all available manuals
        /// </summary>
        internal async Task<AvailableDeviceManualsResponse> GetAvailableManualsForDevice(string deviceId)
        {
            // V6 only, with no legacy branch. The device id is passed through unchanged.
            return await ExecuteWithTokenRefresh(async () =>
            {
                if (_httpClientProxyV6 != null)
                {
                    return await _httpClientProxyV6.GetAvailableManualsForDeviceAsync(deviceId);
                }
                else
                {
                    return await HttpClientV6.GetAvailableManualsForDeviceAsync(deviceId);
                }
            }, TryToRefreshToken);
        }

        /// <summary>
        /// Downloads an Firmware from server
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        internal async Task<byte[]> DownloadFirmware(string name)
        {
            // On the 2.x path the firmware bytes come through the refresh wrapper; the legacy path
            // downloads by the same name with no refresh handling.
            if (Is2xVersion)
            {
                return await ExecuteWithTokenRefresh(async () =>
                {
                    if (_httpClientProxyV6 != null)
                    {
                        return await _httpClientProxyV6.DownloadFirmwareAsync(name);
                    }
                    else
                    {
                        return await HttpClientV6.DownloadFirmwareAsync(name);
                    }
                }, TryToRefreshToken);
            }

            return await HttpClient.DownloadFirmware(name);
        }

        /// <summary>
        ///  Downloads a manual from Server
        /// </summary>
        /// <param name="savingPath"></param>
        /// <returns></returns>
        internal async Task<bool> DownloadManual(string savingPath, DeviceTypeManual deviceType)
        {
            try
            {
                // Any exception, from the download or from writing the file, makes the method
                // return false instead of throwing.
                byte[] manualBytes = null;
                if (Is2xVersion)
                {
                    manualBytes = await ExecuteWithTokenRefresh(async () =>
                    {
                        if (_httpClientProxyV6 != null)
                        {
                            return await _httpClientProxyV6.DownloadManualAsync(deviceType);
                        }
                        else
                        {
                            return await HttpClientV6.DownloadManualAsync(deviceType);
                        }
                    }, TryToRefreshToken);
                }
                else
                {
                    manualBytes = await HttpClient.DownloadManual(deviceType);
                }

                // A null download is treated as failure and no file is created.
                if (manualBytes == null)
                    return false;

                // File.Create overwrites an existing file at savingPath, so a previous manual
                // there is replaced.
                using (var file = File.Create(savingPath))
                {
                    file.Write(manualBytes);
                    file.Close();
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        internal async Task<bool> DownloadResourceById(string savingPath, string manualId)
        {
            try
            {
                // Always uses the V6 route, with no Is2xVersion branch.
                var resourceResponse = await ExecuteWithTokenRefresh(async () =>
                {
                    if (_httpClientProxyV6 != null)
                    {
                        return await _httpClientProxyV6.DownloadResourceByIdAsync(manualId);
                    }
                    else
                    {
                        return await HttpClientV6.DownloadResourceByIdAsync(manualId);
                    }
                }, TryToRefreshToken);

                // Only an HTTP 200 result is written to disk. A null response throws inside the
                // try and also ends as false.
                if (resourceResponse.HttpStatus != HttpStatusCode.OK)
                {
                    return false;
                }

                var manualBytes = resourceResponse.Bytes;
                using (var file = File.Create(savingPath))
                {
                    file.Write(manualBytes);
                    file.Close();
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Send analytics to server
        /// </summary>
        /// <returns></returns>
        internal async Task<AnalyticsResponseV4> SendAnalyticsAsync(AnalyticsRequestV4 request)
        {
            // The caller's request object is changed: UserName and Password are overwritten with
            // the product version string and the persisted analytics id before sending on either
            // path.
            request.UserName = GetVALNEVIASpiroVersion();
            request.Password = GetAnalyticsGUID();
            if (Is2xVersion)
            {
                return await ExecuteWithTokenRefresh(async () =>
                {
                    if (_httpClientProxyV6 != null)
                    {
                        return await _httpClientProxyV6.SendAnalyticsV4Async(request);
                    }
                    else
                    {
                        return await HttpClientV6.SendAnalyticsV4Async(request);
                    }
                }, TryToRefreshToken);
            }

            // The legacy path maps the request to the .NET V4 type, sends it with the V4 client
            // and maps the answer back into the V4 model.
            var requestV4 = new IxvaNia.V4.NET.AnalyticsRequestV4();
            MapperUtility.Map(request, requestV4);

            var responseV4 = await HttpClientV4.SendAnalyticsV4(requestV4);

            var response = new AnalyticsResponseV4();
            MapperUtility.Map(responseV4, response);

            return response;
        }


        /// <summary>
        /// Send RFID Turbine analytics
        /// </summary>
        /// <returns></returns>
        internal async Task<RFIDTurbineAnalyticsResponse> SendRFIDTurbineAnalyticsAsync()
        {
            RFIDTurbineAnalyticsRequest request;
            try
            {
                
                // The turbine service builds the request. A null request means there is nothing to
                // send, and null is returned without a web call.
                request = await DrataRaDependencyInjector.Instance.Resolve<RFIDTurbineService>().GetRFIDTurbineAnalyticsRequestAsync();
                if(request == null)
                {
                    return null;
                }
                // Uses the same proxy-first choice as the other V5 calls, written with the
                // null-coalescing operator.
                return await ExecuteWithTokenRefresh(async () => await (_httpClientProxyV5 ?? HttpClientV5).SendRFIDTurbineAnalyticsAsync(request), TryToRefreshToken);
            }
            catch (Exception e)
            {
                // Any failure while building or sending is logged at debug level and turns into a
                // null result.
                ValneviaLogger.WriteDebugLog("Exception sending RFID analytics: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Send an "active user" to Web Server to count log-ins
        /// </summary>
        internal async Task CommunicateActiveUserToWebServer()
        {
            // Without a saved email nothing is sent.
            string email = SettingService.GetString(SettingKey.Spirometry_User_Email);
            if (string.IsNullOrWhiteSpace(email))
            {
                return;
            }

            string result = string.Empty;
            if (Is2xVersion)
            {
                // The 2.x path reads the Errors string from the response; the legacy V3 call
                // returns the error string directly.
                result = (await ExecuteWithTokenRefresh(async () =>
                    {
                        if (_httpClientProxyV6 != null)
                        {
                            return await _httpClientProxyV6.CommunicateActiveUserAsync(email);
                        }
                        else
                        {
                            return await HttpClientV6.CommunicateActiveUserAsync(email);
                        }
                    }, TryToRefreshToken)).Errors;
            }
            else
            {
                result = await HttpClientV3.ComunicateActiveUser(email);
            }

            // An empty error string means the active user was recorded; anything else is written
            // to the log inside a banner.
            if (string.IsNullOrEmpty(result))
            {
                return;
            }

            ValneviaLogger.WriteErrorLog(" *************  WEB API ERROR     **********************");
            ValneviaLogger.WriteErrorLog(" *************                    **********************");
            ValneviaLogger.WriteErrorLog(" *************                    **********************");
            ValneviaLogger.WriteDebugLog("  CommunicateActiveUserToWebServer(): " + result);
            ValneviaLogger.WriteErrorLog(" *************                    **********************");
            ValneviaLogger.WriteErrorLog(" *************                    **********************");
            ValneviaLogger.WriteErrorLog(" *******************************************************");
        }

        internal async Task<VersionResponse> GetVersionByStartup()
        {
            var platform = new Platform();

            // The startup call uses the stored activation code and program id rather than caller
            // arguments. Exceptions from it propagate to the caller.
            var activationCode = GlobalSettingService.Instance.GetStringSetting(SettingKey.Activation_Code);
            var programId = GlobalSettingService.Instance.GetStringSetting(SettingKey.Program_Id_For_Activation);

            StartupResponse response = null;
            response = await GetStartupResponse(programId, activationCode, platform);

            // Update data is returned only when startup succeeded and included an Update. Every
            // other case, including a null response, yields a VersionResponse built with null.
            if (response?.StartupResult == StartupResult.OK)
            {
                if (response.Update != null)
                {
                    var update = response.Update;
                    return new VersionResponse(update.Version, true, update.Required, update.FileSize, update.Url);
                }
            }

            return new VersionResponse(null);
        }

        internal async Task<bool> GetHealthCheckAsync()
        {
            // The health check goes directly to the V6 client, without loading stored tokens or
            // refresh handling.
            if (_httpClientProxyV6 != null)
            {
                return await _httpClientProxyV6.HealthCheckAsync();
            }
            else
            {
                return await HttpClientV6.HealthCheckAsync();
            }
        }

        /// <summary>
        /// If actual version is 1, it will check indeed for version 2, and return a version response if this one is newest.
        /// </summary>
        /// <returns></returns>
        internal async Task<UpdateResponse> CheckForVersion2()
        {
            // On the 2.x path there is nothing to check and null is returned. The legacy path asks
            // the V1 client with the saved email and maps a non-null answer into the V5 model.
            if (Is2xVersion)
                return null;

            var email = SettingService.GetString(SettingKey.Spirometry_User_Email);
            var request = new IxvaNia.V5.NET.UpdateRequest(email);
            var responseNet = await HttpClient.SendUpdateRequest(request);

            if (responseNet == null)
                return null;

            var response = new UpdateResponse();
            MapperUtility.Map(responseNet, response);
            return response;
        }

        /// <summary>
        /// Downloades client installation file
        /// </summary>
        /// <param name="destinationFileName">File where will be saved</param>
        /// <returns>True: Downloading without errors, False otherwise</returns>
        internal Task<bool> DownloadInstallationFile(string destinationFileName, string destinationTemporaryFileName)
        {
            // Runs on a thread-pool thread so the blocking stream reads below do not run on the
            // caller's thread. Every failure ends as false.
            return Task.Run(async () =>
            {
                try
                {
                    var updateResponse = await GetVersionByStartup();
                    // The download goes ahead only with an error-free response that has a non-zero
                    // file size and a URL. The size is kept to verify the download afterwards.
                    if (!(updateResponse != null &&
                        updateResponse.Error == null &&
                        updateResponse.FileSize != 0 &&
                        updateResponse.Url != null))
                    {
                        return false;
                    }
                    var fileSize = updateResponse.FileSize;

                    Stream sourceStream;
                    // The 2.x path downloads from the URL in the update response; the legacy path
                    // asks the V1 client for the setup file and does not use that URL.
                    if (Is2xVersion)
                    {
                        if (_httpClientProxyV5 != null)
                        {
                            sourceStream = await _httpClientProxyV5.DownloadFileAtUrlAsync(updateResponse.Url);
                        }
                        else
                        {
                            sourceStream = await HttpClientV5.DownloadFileAtUrlAsync(updateResponse.Url);
                        }
                    }
                    else
                        sourceStream = await HttpClient.DownloadSetupFile();

                    if (sourceStream == null)
                        return false;

                    using (sourceStream)
                    using (var outputStream = File.Create(destinationTemporaryFileName))
                    {
                        // The stream is copied into the temporary file in 10 MB blocks. Read may
                        // return fewer bytes than the buffer holds, so the loop keeps going until
                        // it returns 0, and only the bytes actually read are written.
                        var bufferSize = 10 * 1024 * 1024; //10MB. Data from web is read in blocks of this size
                        var buffer = new byte[bufferSize];

                        long bytesRead = 0;
                        int readDataWithLength;
                        while ((readDataWithLength = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            outputStream.Write(buffer, 0, readDataWithLength); //Writes to temporary file
                            bytesRead += readDataWithLength;
                        }
                        outputStream.Close();

                        // The byte total must match the advertised size exactly. For example, with
                        // FileSize 25,000,000 and reads of 10 MB, 10 MB and 4,000,000 bytes, the
                        // total is 24,971,520 and the temporary file is deleted. Only an exact
                        // match moves the temporary file over the destination.
                        if (bytesRead != fileSize ||
                            !File.Exists(destinationTemporaryFileName))
                        {
                            // Something went wrong, temporaryFile not created or corrupt, delete it and return false
                            // Temporary file is deleted, just to be sure it is not there anymore
                            if (File.Exists(destinationTemporaryFileName))
                            {
                                File.Delete(destinationTemporaryFileName);
                            }
                            return false;
                        }

                        // OK, finished downloading and file is correct, MOVE to destination file
                        // Destination file will be overwritten
                        File.Move(destinationTemporaryFileName, destinationFileName, true);
                        return true;
                    }
                }
                catch (Exception e)
                {
                    ValneviaLogger.WriteErrorLog(" *************  EXCEPTION RAISED  **********************");
                    ValneviaLogger.WriteErrorLog(" *************                    **********************");
                    ValneviaLogger.WriteErrorLog(" *************                    **********************");
                    ValneviaLogger.WriteDebugLog("                 DOWNLOADING EXCEPTION: " + e.Message);
                    ValneviaLogger.WriteErrorLog(" *************                    **********************");
                    ValneviaLogger.WriteErrorLog(" *************                    **********************");
                    ValneviaLogger.WriteErrorLog(" *******************************************************");
                    // Temporary file is deleted, just to be sure it is not there anymore
                    try
                    {
                        // Cleanup is best effort: a failure while deleting is swallowed so the
                        // method still returns false.
                        if (File.Exists(destinationTemporaryFileName))
                        {
                            File.Delete(destinationTemporaryFileName);
                        }
                    }
                    catch { }
                    return false;
                }
            });
        }
        #endregion version 2
        #endregion Main Logic

        #region Shared Methods 

        /// <summary>
        /// Loads the encrypted tokens saved in settings into the shared token manager and marks it
        /// valid. Both settings must be non-default, otherwise nothing changes and false is
        /// returned.
        /// </summary>
        private async Task<bool> TokenExists()
        {
            if (!GlobalSettingService.Instance.IsSettingDefaultValue(SettingKey.ACCESS_TOKEN) && !GlobalSettingService.Instance.IsSettingDefaultValue(SettingKey.REFRESH_TOKEN))
            {
                try
                {
                    // If decryption of either token throws, the exception is caught and false is
                    // returned. When the refresh token fails, the access token decrypted just
                    // before stays in the token manager.
                    TokenManagerV2.Token.access_token = ValneviaEncrypter.Decrypt(GlobalSettingService.Instance.GetStringSetting(SettingKey.ACCESS_TOKEN), EncryptionKey);
                    TokenManagerV2.Token.refresh_token = ValneviaEncrypter.Decrypt(GlobalSettingService.Instance.GetStringSetting(SettingKey.REFRESH_TOKEN), EncryptionKey);
                    TokenManagerV2.Token.is_valid = true;
                    return true;
                }
                catch (Exception)
                {
                }
            }
            return false;
        }

        private async Task<bool> TryToRefreshToken()
        {
            // The refresh runs through the proxy client when one is set, otherwise through the
            // direct V5 client.
            var refreshed = _httpClientProxyV5 != null ? await _httpClientProxyV5.RefreshToken() : await HttpClientV5.RefreshToken();
            if (refreshed.is_valid)
            {
                // When the refresh succeeds, the tokens now held by TokenManagerV2, not the
                // returned object, are encrypted and saved, so the next TokenExists call restores
                // them.
                GlobalSettingService.Instance.UpdateGlobalSettingAsyncTask(SettingKey.ACCESS_TOKEN, true, ValneviaEncrypter.Encrypt(TokenManagerV2.Token.access_token, EncryptionKey));
                GlobalSettingService.Instance.UpdateGlobalSettingAsyncTask(SettingKey.REFRESH_TOKEN, true, ValneviaEncrypter.Encrypt(TokenManagerV2.Token.refresh_token, EncryptionKey));
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Runs apiCall at most twice. A null result or one flagged NeedRefreshToken triggers
        /// refreshAction. If the refresh succeeds, the second result is returned without checking
        /// it again. Otherwise the stored tokens are reset, the activation forms are shown for a
        /// new login, the saved tokens are reloaded and the call is repeated once more.
        /// </summary>
        internal async Task<T> ExecuteWithTokenRefresh<T>(Func<Task<T>> apiCall, Func<Task<bool>> refreshAction)
        {
            var result = await apiCall();
            if (result == null || GetNeedRefreshToken(result))
            {
                var isRefreshed = await refreshAction();
                if (isRefreshed)
                {
                    return await apiCall();
                }
                else
                {
                    //refresh token is not valid
                    await SettingService.ResetSettingToDefaultAsyncTask(SettingKey.ACCESS_TOKEN);
                    // Both settings go back to their defaults, so TokenExists finds nothing to
                    // load unless the login below saves new tokens.
                    await SettingService.ResetSettingToDefaultAsyncTask(SettingKey.REFRESH_TOKEN);
                    // The activation forms are UI, so they are shown through the application
                    // dispatcher, and this thread waits until that call returns.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        return ActivationManager.ShowActivationForms(true, UserLoginType.Log_Again_User);
                    });
                    // Reloads whatever tokens the new login saved before the final attempt.
                    await TokenExists();
                    return await apiCall();
                }

            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// Decides whether a result asks for a token refresh. Firmware lists are judged only by
        /// their first element. Any other type needs a bool property named NeedRefreshToken on its
        /// static type T; types without one never trigger a refresh.
        /// </summary>
        private bool GetNeedRefreshToken<T>(T result)
        {
            if (result is IEnumerable<FirmwareResponse> enumerable)
            {
                return enumerable.FirstOrDefault()?.NeedRefreshToken ?? false;
            }
            else
            {
                // Reflection uses typeof(T), not the runtime type, so a result declared as a base
                // type that lacks the property gives false.
                var property = typeof(T).GetProperty("NeedRefreshToken");
                return property != null && property.PropertyType == typeof(bool) && (bool)property.GetValue(result);
            }
        }

        /// <summary>
        /// Update MyVALNEVIA LAst Connection date setting
        /// </summary>
        private void UpdateMyValneviaLastConnectionDate()
        {
            // Stores the current local time as the last successful connection.
            SettingService.UpdateSetting(SettingKey.MyValneviaLastConnection, true, DateTime.Now);
        }

        /// <summary>
        /// Update Platinum version date expired
        /// </summary>
        public void UpdatePlatinumExpirationDate(DateTime? expiresAt)
        {
            // Only the date parts are compared, so the expiry must fall on a later day than today.
            // For example, an expiry of today at 23:00 counts as expired and switches back to the
            // gold version; a null expiry does the same.
            if (expiresAt != null && expiresAt.Value.Date > DateTime.Now.Date)
            {
                SettingService.UpdateSetting(SettingKey.PlatinumExpirationDate, true, expiresAt.Value);
            }
            else
            {
                VersionUtility.ReturnToGoldVersion();
            }
        }

        /// <summary>
        /// Builds a direct V5/V6 client on the given route with the shared token manager and the
        /// current version and locale. It also records the internal-account flag that
        /// SetHttpClientProxy later reuses.
        /// </summary>
        private ValneviaSpiroClientV2 CreateValneviaSpiroClientV2(string baseUrl)
        {
            ValneviaSpiroClientV2Configuration valneviaSpiroClientConfig = new ValneviaSpiroClientV2Configuration();
            valneviaSpiroClientConfig.TokenManager = TokenManagerV2;
            valneviaSpiroClientConfig.BaseUrl = baseUrl;
            valneviaSpiroClientConfig.CallingSoftwareVersion = VersionUtility.ProductVersionNumber();
            valneviaSpiroClientConfig.CallingSoftwareLocale = ((CultureInfo)CultureConfiguration.CurrentChosenLanguage).Name;

            _isInternalUsage = SettingService.IsUsingInternalAccount();

            return new ValneviaSpiroClientV2(valneviaSpiroClientConfig, _isInternalUsage);
        }

        public async Task<bool> SendHardwareLogs(string[] logs, string deviceType, string firmwareVersion, byte hardwareVersion)
        {
            IxvaNia.Models.V5.SendHardwareLogsRequest logsRequest = new IxvaNia.Models.V5.SendHardwareLogsRequest(logs, deviceType, firmwareVersion, hardwareVersion);

            SendHardwareLogsResponse response = await ExecuteWithTokenRefresh(async () =>
            {
                if (_httpClientProxyV5 != null)
                {
                    return await _httpClientProxyV5.SendHardwareLogsAsync(logsRequest);
                }
                else
                {
                    return await HttpClientV5.SendHardwareLogsAsync(logsRequest);
                }
            }, TryToRefreshToken);

            // A missing response counts as not sent.
            return response?.IsSent ?? false;
        }

        /// <summary>
        /// Gets a One Time Token to get an access to the myVALNEVIA page
        /// </summary>
        /// <returns></returns>
        public async Task<GetOneTimeTokenResponse> GetOneTimeTokenToOpenMyVALNEVIA(DrataRa.Enums.OneTimeTokenType oneTimeTokenType)
        {
            // Maps the token type to the action sent to the server; any type other than the two
            // listed falls back to "home".
            string action;
            switch (oneTimeTokenType)
            {
                case OneTimeTokenType.Create_Patient_Ticket:
                    action = "createTicket";
                    break;
                case OneTimeTokenType.Subscribe_ArtiQ:
                    action = "subscribeArtiQ";
                    break;
                default:
                    action = "home";
                    break;
            }

            // The object initializer runs after the constructor, so Action ends up as the mapped
            // value, not the "home" constructor argument. Removing "Microsoft Windows" from the OS
            // name leaves the remainder, for example "Microsoft Windows 10 Pro" becomes " 10 Pro"
            // with its leading space kept.
            GetOneTimeTokenRequest ottRequest = new GetOneTimeTokenRequest("home")
            {
                Action = action,
                Platform = "windows",
                PlatformVersion = new Platform().Os.Replace("Microsoft Windows", ""),
                Software = "VALNEVIA Spiro",
                SoftwareVersion = VersionUtility.ProductVersionNumber()
            };

            // Sent through the V5 client with one refresh-and-retry. A null response is passed on
            // to the caller as null.
            var response = await ExecuteWithTokenRefresh(async () =>
            {
                if (_httpClientProxyV5 != null)
                {
                    return await _httpClientProxyV5.GetOneTimeTokenToOpenMyVALNEVIAAsync(ottRequest);
                }
                else
                {
                    return await HttpClientV5.GetOneTimeTokenToOpenMyVALNEVIAAsync(ottRequest);
                }
            }, TryToRefreshToken);

            return response == null ? null : response;
        }
        #endregion Shared Methods
    }
}
