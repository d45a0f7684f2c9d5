/*
 * Wraps HttpClient for the versioned web API: each public call joins a path to BaseUrl, sends it
 * through CallAsync or DownloadAsync, and turns the ApiResult into the caller's response type.
 * CreateRequest reads the token manager's current token for every request, so a token replaced by
 * login or refresh applies to the next call without rebuilding the client. The shared helpers log
 * exceptions and return an error result or null instead of throwing. A bearer header is sent only
 * after a token is present, for example after a successful login.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using SeltaVel;
using IxvaNia.Models.V1;
using IxvaNia.Models.V5;
using IxvaNia.Services;
using IxvaNia.V1;
using IxvaNia.V3;
using IxvaNia.V4;
using IxvaNia.V5;
using SwitchVersionResponse = IxvaNia.Models.V5.SwitchVersionResponse;

namespace IxvaNia;

/// <summary>
/// Client of the 2.x web API: every call carries the bearer token of <see cref="ValneviaSpiroTokenManagerV2"/>;
/// a 401 answer comes back as a response with <c>NeedRefreshToken</c> set, a failed call as a response with its error.
/// </summary>
public class ValneviaSpiroClientV2 : HttpClient
{
    /// <summary>
    /// Creates its own handler and passes true, so the handler is disposed together with the
    /// client.
    /// </summary>
    public ValneviaSpiroClientV2(ValneviaSpiroClientV2Configuration configuration, bool isInternalUsage)
        : this(configuration, new HttpClientHandler(), true, isInternalUsage)
    {
    }

    /// <summary>
    /// The handler's proxy is kept so RefreshToken can hand it to the token manager; internal usage
    /// adds one more default header.
    /// </summary>
    public ValneviaSpiroClientV2(ValneviaSpiroClientV2Configuration configuration, HttpClientHandler handler, bool disposeHandler,
        bool isInternalUsage) : base(handler, disposeHandler)
    {
        TokenManager = configuration.TokenManager;
        // A trailing slash is appended so relative paths join cleanly: a base of "api" becomes
        // "api/" and the health call goes to "api/health".
        BaseUrl = configuration.BaseUrl.EndsWith("/") ? configuration.BaseUrl : configuration.BaseUrl + "/";
        Proxy = handler.Proxy;

        // Default headers go out on every request this client sends, including downloads and the
        // health check.
        DefaultRequestHeaders.TryAddWithoutValidation("X-VALNEVIA-Software-Version", configuration.CallingSoftwareVersion);
        DefaultRequestHeaders.TryAddWithoutValidation("X-VALNEVIA-Software-OS", "windows");
        DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/json,application/octet-stream");
        DefaultRequestHeaders.TryAddWithoutValidation("X-Lang", configuration.CallingSoftwareLocale);

        if (isInternalUsage)
        {
            DefaultRequestHeaders.TryAddWithoutValidation("X-VALNEVIA-Internal-Usage", "true");
        }
    }

    /// <summary>
    /// Shared with whoever built the configuration; login replaces its Token, and CreateRequest
    /// reads that Token on each call.
    /// </summary>
    private ValneviaSpiroTokenManagerV2 TokenManager { get; }

    private string BaseUrl { get; }

    private IWebProxy Proxy { get; }

    /// <summary>
    /// Uses GetAsync directly, not CreateRequest, so only the default headers are sent; any non-2xx
    /// status or exception gives false.
    /// </summary>
    public async Task<bool> HealthCheckAsync()
    {
        try
        {
            using var response = await GetAsync(BaseUrl + "health");
            return response.IsSuccessStatusCode;
        }
        catch (Exception e)
        {
            ValneviaLogger.WriteErrorLog(e);
            return false;
        }
    }

    /// <summary>
    /// Asks a new token with the user name and password of the token manager
    /// </summary>
    public async Task<AccessToken> RefreshToken()
    {
        try
        {
            // The method returns whatever TokenManager.Token holds after this attempt.
            await TokenManager.RefreshToken(Proxy);
        }
        catch (Exception e)
        {
            ValneviaLogger.WriteErrorLog(e);
            // On failure the current token object is marked invalid and given the exception
            // message, so the caller can read the reason from the returned token.
            TokenManager.Token.is_valid = false;
            TokenManager.Token.access_message = e.Message;
        }

        return TokenManager.Token;
    }

    public async Task<LoginResponse> SendLoginRequestAsync(LoginRequest request)
    {
        var res = await CallAsync<LoginResponse>(HttpMethod.Post, BaseUrl + "login", request);

        // Matches only a non-null body whose BearerToken is not null; a 200 answer without a token
        // falls through and becomes Server_Error with a null message.
        if (res.Body is { BearerToken: not null } login)
        {
            login.LoginResult = LoginResult.Bearer_Token;
            // Replacing the token here makes every later request carry the new bearer header.
            TokenManager.Token = new AccessToken
            {
                is_valid = true,
                access_token = login.BearerToken,
                refresh_token = login.RefreshToken,
                access_message = ""
            };
            return login;
        }

        // On 401 CallAsync leaves the body null and puts the raw response text in Error, so that
        // text becomes the message; on 400 the parsed message is preferred. Any other status or
        // exception gives Server_Error.
        return res.Status == HttpStatusCode.Unauthorized || res.Status == HttpStatusCode.BadRequest
            ? new LoginResponse(LoginResult.Invalid_Credentials, res.Body?.Message ?? res.Error)
            : new LoginResponse(LoginResult.Server_Error, res.Error);
    }

    public async Task<StartupResponse> SendStartupRequestAsync(StartupRequest request)
    {
        var res = await CallAsync<StartupResponse>(HttpMethod.Post, BaseUrl + "startup", request);
        // A body parsed from an error status is returned as it is; without a body, a 401 asks for
        // a token refresh and every other failure carries the error text.
        return res.Body ?? (res.Unauthorized ? new StartupResponse { NeedRefreshToken = true } : StartupResponse.WithError(res.Error));
    }

    public async Task<PlatinumResponse> SendPlatinumRequestAsync(PlatinumRequest request)
    {
        var res = await CallAsync<PlatinumResponse>(HttpMethod.Post, BaseUrl + "platinum", request);
        // Like the calls below, returns the server's body when one was parsed, even for an error
        // status, and otherwise a new response with NeedRefreshToken set from the 401 check and
        // the error text.
        return res.Body ?? new PlatinumResponse { NeedRefreshToken = res.Unauthorized, Errors = res.Error, Message = res.Error };
    }

    public async Task<SwitchVersionResponse> SwitchVersionAsync(V5.SwitchVersionRequest request)
    {
        var res = await CallAsync<SwitchVersionResponse>(HttpMethod.Post, BaseUrl + "version/switch", request);
        return res.Body ?? new SwitchVersionResponse { NeedRefreshToken = res.Unauthorized, Errors = res.Error };
    }

    public async Task<ConfigurationResponse> GetConfigurationAsync()
    {
        var res = await CallAsync<ConfigurationResponse>(HttpMethod.Get, BaseUrl + "configuration", null);
        return res.Body ?? new ConfigurationResponse { NeedRefreshToken = res.Unauthorized, Errors = res.Error };
    }

    public async Task<ConfigurationDDSResponse> GetDDSConfigurationAsync()
    {
        var res = await CallAsync<ConfigurationDDSResponse>(HttpMethod.Get, BaseUrl + "configuration/dds", null);
        return res.Body ?? new ConfigurationDDSResponse { NeedRefreshToken = res.Unauthorized, Errors = res.Error };
    }

    public async Task<IEnumerable<FirmwareResponse>> GetFirmwaresAsync(FirmwareRequest request)
    {
        // The server answers with a JSON array, read here as a list.
        var res = await CallAsync<List<FirmwareResponse>>(HttpMethod.Post, BaseUrl + "firmware", request);

        // A 401 gives a one-entry list whose only item has NeedRefreshToken set and empty fields,
        // so callers must check the first entry before using it as firmware.
        if (res.Unauthorized)
        {
            return new List<FirmwareResponse> { new() { NeedRefreshToken = true } };
        }

        // Any other failure gives an empty list, which looks the same as having no firmware.
        return res.Body ?? new List<FirmwareResponse>();
    }

    /// <summary>
    /// EscapeDataString keeps the name as one query value: "a b&amp;c" is sent as "a%20b%26c".
    /// </summary>
    public Task<byte[]> DownloadFirmwareAsync(string name) =>
        DownloadAsync($"{BaseUrl}firmware/download?name={Uri.EscapeDataString(name)}");

    public async Task<AvailableDeviceManualsResponse> GetAvailableManualsForDeviceAsync(string deviceId)
    {
        // A null deviceId is sent as an empty query value.
        var res = await CallAsync<AvailableDeviceManualsResponse>(HttpMethod.Get,
            $"{BaseUrl}manuals?device={Uri.EscapeDataString(deviceId ?? "")}", null);
        return res.Body ?? new AvailableDeviceManualsResponse { NeedRefreshToken = res.Unauthorized, Errors = res.Error };
    }

    /// <summary>
    /// The D format writes the enum's number, so Spirobank is sent as device=4.
    /// </summary>
    public Task<byte[]> DownloadManualAsync(DeviceTypeManual deviceType) =>
        DownloadAsync($"{BaseUrl}manuals/download?device={deviceType:D}");

    public async Task<DownloadResourceResponse> DownloadResourceByIdAsync(string id)
    {
        try
        {
            // Sent through CreateRequest, so it carries the bearer header; the status is returned
            // even on failure, and bytes are read only for a success status.
            using var response = await SendAsync(CreateRequest(HttpMethod.Get, $"{BaseUrl}resources/{Uri.EscapeDataString(id)}", null));
            return new DownloadResourceResponse
            {
                HttpStatus = response.StatusCode,
                Bytes = response.IsSuccessStatusCode ? await response.Content.ReadAsByteArrayAsync() : null
            };
        }
        catch (Exception e)
        {
            ValneviaLogger.WriteErrorLog(e);
            // An exception is reported as ServiceUnavailable with no bytes, so callers see it like
            // a 503 answer.
            return new DownloadResourceResponse { HttpStatus = HttpStatusCode.ServiceUnavailable };
        }
    }

    public async Task<Stream> DownloadFileAtUrlAsync(string url)
    {
        try
        {
            // The URL is used as given, not joined to BaseUrl, and carries no bearer header;
            // ResponseHeadersRead returns once the headers arrive, so the content is streamed
            // rather than buffered first.
            var response = await GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync();
        }
        catch (Exception e)
        {
            ValneviaLogger.WriteErrorLog(e);
            // Null is returned on any failure, a non-success status included.
            return null;
        }
    }

    public async Task<V1.FeedbackResponse> SendFeedbackAsync(FeedbackRequestV3 request)
    {
        var res = await CallAsync<V1.FeedbackResponse>(HttpMethod.Post, BaseUrl + "feedback", request);
        return res.Body ?? new V1.FeedbackResponse { NeedRefreshToken = res.Unauthorized, Error = res.Error };
    }

    public async Task<InstantSurveyGetResponseV3> AskForInstantSurveyAsync(InstantSurveyGetRequestV3 request)
    {
        var res = await CallAsync<InstantSurveyGetResponseV3>(HttpMethod.Post, BaseUrl + "instantsurvey/ask", request);
        return res.Body ?? new InstantSurveyGetResponseV3 { NeedRefreshToken = res.Unauthorized, Error = res.Error };
    }

    public async Task<InstantSurveySendResponseV3> SendInstantSurveyAsync(InstantSurveySendRequestV3 request)
    {
        var res = await CallAsync<InstantSurveySendResponseV3>(HttpMethod.Post, BaseUrl + "instantsurvey/save", request);
        return res.Body ?? new InstantSurveySendResponseV3 { NeedRefreshToken = res.Unauthorized, Error = res.Error };
    }

    public async Task<AnalyticsResponseV4> SendAnalyticsV4Async(AnalyticsRequestV4 request)
    {
        var res = await CallAsync<AnalyticsResponseV4>(HttpMethod.Post, BaseUrl + "analytics", request);
        // IsReceived is set to false explicitly for the fallback response.
        return res.Body ?? new AnalyticsResponseV4 { IsReceived = false, NeedRefreshToken = res.Unauthorized, Errors = res.Error };
    }

    public async Task<RFIDTurbineAnalyticsResponse> SendRFIDTurbineAnalyticsAsync(RFIDTurbineAnalyticsRequest request)
    {
        var res = await CallAsync<RFIDTurbineAnalyticsResponse>(HttpMethod.Post, BaseUrl + "rfid-turbine/analytics", request);
        return res.Body ?? new RFIDTurbineAnalyticsResponse { Success = false, NeedRefreshToken = res.Unauthorized, Errors = res.Error };
    }

    public async Task<CommunicateActiveUserResponse> CommunicateActiveUserAsync(string email)
    {
        // The body is a one-key dictionary, serialized as an object with a single email field.
        var res = await CallAsync<CommunicateActiveUserResponse>(HttpMethod.Post, BaseUrl + "activeusercommunication",
            new Dictionary<string, string> { { "email", email } });
        return res.Body ?? new CommunicateActiveUserResponse { NeedRefreshToken = res.Unauthorized, Errors = res.Error };
    }

    public async Task<SendHardwareLogsResponse> SendHardwareLogsAsync(SendHardwareLogsRequest request)
    {
        var res = await CallAsync<SendHardwareLogsResponse>(HttpMethod.Post, BaseUrl + "hardware-logs", request);
        return res.Body ?? new SendHardwareLogsResponse { NeedRefreshToken = res.Unauthorized, Errors = res.Error };
    }

    public async Task<GetOneTimeTokenResponse> GetOneTimeTokenToOpenMyVALNEVIAAsync(GetOneTimeTokenRequest request)
    {
        var res = await CallAsync<GetOneTimeTokenResponse>(HttpMethod.Post, BaseUrl + "one-time-token", request);
        return res.Body ?? new GetOneTimeTokenResponse { NeedRefreshToken = res.Unauthorized, Errors = res.Error };
    }

    public async Task<DeleteRefreshTokenResponse> DeleteRefreshTokenAsync(DeleteRefreshTokenRequest request)
    {
        var res = await CallAsync<DeleteRefreshTokenResponse>(HttpMethod.Post, BaseUrl + "token/delete", request);
        return res.Body ?? new DeleteRefreshTokenResponse { NeedRefreshToken = res.Unauthorized, ErrorMessage = res.Error };
    }

    public async Task<OmnidocCreateSessionResponse> SendOmnidocRequestAsync(OmnidocCreateSessionRequest request)
    {
        var res = await CallAsync<OmnidocCreateSessionResponse>(HttpMethod.Post, BaseUrl + "omnidoc/session", request);
        return res.Body ?? new OmnidocCreateSessionResponse { NeedRefreshToken = res.Unauthorized, Message = res.Error };
    }

    public async Task<ArtiQ01QCGResponse> SendArtiqQualityRequestAsync(string url, ArtiQ01QCGBaseRequest request)
    {
        var res = await CallAsync<ArtiQ01QCGResponse>(HttpMethod.Post, url, request);
        // The url is used in full. The nested initializer adds the error to the Data collection
        // the response already holds instead of assigning a new collection.
        return res.Body ?? new ArtiQ01QCGResponse { NeedRefreshToken = res.Unauthorized, Errors = { Data = { res.Error } } };
    }

    public async Task<ArtiQ01InterpretationResponse> SendArtiqInterpretationRequestAsync(string url, ArtiQ01InterpretationRequest request)
    {
        var res = await CallAsync<ArtiQ01InterpretationResponse>(HttpMethod.Post, url, request);
        return res.Body ?? new ArtiQ01InterpretationResponse { NeedRefreshToken = res.Unauthorized, Errors = { Data = { res.Error } } };
    }

    #region Service API Call Utilities

    /// <summary>
    /// The bearer header is set per request, not as a default header, so a token change takes
    /// effect on the next call.
    /// </summary>
    private HttpRequestMessage CreateRequest(HttpMethod method, string url, object body)
    {
        var request = new HttpRequestMessage(method, url);

        // With no access token the request goes out without an Authorization header.
        if (!string.IsNullOrEmpty(TokenManager.Token.access_token))
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", TokenManager.Token.access_token);
        }

        if (body != null)
        {
            // Null bodies, as in the GET calls, leave the request without content.
            request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        }

        return request;
    }

    /// <summary>
    /// Sends a call; a refused call still gives its body when the server answered one of type <typeparamref name="T"/>
    /// </summary>
    private async Task<ApiResult<T>> CallAsync<T>(HttpMethod method, string url, object body) where T : class
    {
        // Every outcome is folded into an ApiResult: a status with an optional body, or a null
        // status with the exception message.
        try
        {
            using var response = await SendAsync(CreateRequest(method, url, body));
            // The text is read before the status check so that a 401 answer can pass its raw text
            // on as the error.
            var text = await response.Content.ReadAsStringAsync();

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // A 401 body is never parsed, so Body stays null and Unauthorized becomes true.
                return new ApiResult<T>(response.StatusCode, null, text);
            }

            T obj = null;
            try
            {
                // Empty or whitespace text gives a null body. A JsonException is swallowed only
                // for error statuses; on a 2xx it reaches the outer catch, is logged, and the
                // result gets a null status.
                obj = string.IsNullOrWhiteSpace(text) ? null : JsonConvert.DeserializeObject<T>(text);
            }
            catch (JsonException) when (!response.IsSuccessStatusCode)
            {
            }

            // Error is null on success and otherwise looks like "404 Not Found"; a 2xx with an
            // empty body therefore ends with both Body and Error null.
            return new ApiResult<T>(response.StatusCode, obj,
                response.IsSuccessStatusCode ? null : $"{(int)response.StatusCode} {response.ReasonPhrase}");
        }
        catch (Exception e)
        {
            ValneviaLogger.WriteErrorLog(e);
            // A null status marks that no response arrived, so Unauthorized is false and callers
            // fall back to the error text.
            return new ApiResult<T>(null, null, e.Message);
        }
    }

    /// <summary>
    /// Sends through CreateRequest with the bearer header and returns null for a non-success status
    /// or any exception.
    /// </summary>
    private async Task<byte[]> DownloadAsync(string url)
    {
        try
        {
            using var response = await SendAsync(CreateRequest(HttpMethod.Get, url, null));
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsByteArrayAsync();
        }
        catch (Exception e)
        {
            ValneviaLogger.WriteErrorLog(e);
            return null;
        }
    }

    /// <summary>
    /// Status is null when the request threw before any response arrived.
    /// </summary>
    private record ApiResult<T>(HttpStatusCode? Status, T Body, string Error) where T : class
    {
        internal bool Unauthorized => Status == HttpStatusCode.Unauthorized;
    }

    #endregion
}
