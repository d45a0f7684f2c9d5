/*
 * Wraps a remote web API in an HttpClient subclass. Each public method builds a URL from the
 * normalized base address, and most hand off to TryGetFromWebApi, TryPostToWebApi or DownloadFile.
 * Those helpers fetch a token from the token manager, apply it to this same client through
 * HttpClientUtility.SetClient, send the request, and return the deserialized body or the caught
 * exception. Public methods turn failures into fallback objects, empty sequences, error strings,
 * null or default rather than throwing. DownloadVersion and DownloadSetupFile send plain requests
 * and never fetch a token.
 */
using GaltaTia.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using SeltaVel;
using IxvaNia.Exceptions;
using IxvaNia.Models.V2;
using IxvaNia.Properties;
using IxvaNia.Services.Internals;
using IxvaNia.V1;
using IxvaNia.V1.NET;
using IxvaNia.V2;
using IxvaNia.V3.NET;
using IxvaNia.V4.NET;
using IxvaNia.V5.NET;
using FeedbackResponse = IxvaNia.V1.NET.FeedbackResponse;
using FirmwareRequest = IxvaNia.V1.NET.FirmwareRequest;
using FirmwareResponse = IxvaNia.V1.NET.FirmwareResponse;
using VersionResponse = IxvaNia.V1.NET.VersionResponse;

namespace IxvaNia;

public class ValneviaSpiroClient : HttpClient
{
    /// <summary>
    /// Requires a non-null baseUrl, since EndsWith is called on it directly. A missing trailing
    /// slash is appended so every method can add relative paths such as "version/" directly. For
    /// example, "api" becomes "api/", and "api/" is kept as is.
    /// </summary>
    public ValneviaSpiroClient(ValneviaSpiroTokenManager tokenManager, string baseUrl)
    {
        TokenManager = tokenManager;

        if (!baseUrl.EndsWith("/"))
        {
            baseUrl += "/";
        }

        BaseUrl = baseUrl;
    }


    /// <summary>
    /// Supplies the token for every call made through the three helper methods in the utilities
    /// region.
    /// </summary>
    private ValneviaSpiroTokenManager TokenManager { get; }

    private string BaseUrl { get; }

    public async Task<VersionResponse> CheckVersion(ValneviaSpiroClientApplication applicationId)
    {
        // The enum is cast to int, so the query carries its numeric value rather than its name.
        var url = $"{BaseUrl}version/?applicationId={(int)applicationId}";
        var res = await TryGetFromWebApi<VersionResponse>(url);
        // On any failure, including a token error, callers get a VersionResponse built from the
        // generic error resource instead of null.
        return res.IsSuccessful
            ? res.Response
            : new VersionResponse(ClientResources.WebApiGenericError);
    }

    public async Task<ValneviaSpiroProVersionResponse> DownloadVersion(ValneviaSpiroProVersionRequest request)
    {
        try
        {
            // A null email becomes an empty string before escaping. The version value is inserted
            // without escaping.
            var url = $"{BaseUrl}version/?version={request.Version}&email={Uri.EscapeDataString(request.UserEmail ?? string.Empty)}";
            using var responseMsg = await this.GetAsync(url);

            // Only status 200 produces data. Any other status, including other 2xx codes, falls
            // through to the empty response below.
            if (responseMsg.StatusCode == HttpStatusCode.OK)
            {
                // The body is buffered into a MemoryStream so it can be returned as one byte array
                // after both streams are disposed.
                await using var fileStream = await responseMsg.Content.ReadAsStreamAsync();

                await using var ms = new MemoryStream();
                await fileStream.CopyToAsync(ms);

                return new ValneviaSpiroProVersionResponse(ms.ToArray());
            }
        }
        catch (Exception e)
        {
            ValneviaLogger.WriteErrorLog(e);
        }

        // Reached both for non-OK statuses and after a logged exception, so callers cannot tell
        // these cases apart.
        return new ValneviaSpiroProVersionResponse();
    }

    public async Task<Stream> DownloadSetupFile()
    {
        try
        {
            var urlString = BaseUrl + "version/download/";

            ValneviaLogger.WriteDebugLog(" Download path: " + urlString);
            // GetStreamAsync throws for non-success statuses, which sends that case to the catch
            // block. On success the caller owns the returned stream and must dispose it.
            return await GetStreamAsync(urlString);
        }
        catch (Exception exception)
        {
            #region LOG messages

            // After logging the banner and the exception message, control falls through to the
            // null return.
            ValneviaLogger.WriteErrorLog(" *************  EXCEPTION RAISED  **********************");
            ValneviaLogger.WriteErrorLog(" *************                    **********************");
            ValneviaLogger.WriteErrorLog(" *************                    **********************");
            ValneviaLogger.WriteDebugLog("                 DOWNLOADING EXCEPTION: " + exception.Message);
            ValneviaLogger.WriteErrorLog(" *************                    **********************");
            ValneviaLogger.WriteErrorLog(" *************                    **********************");
            ValneviaLogger.WriteErrorLog(" *******************************************************");

            #endregion
        }

        return null;
    }

    public async Task<IEnumerable<FirmwareResponse>> GetFirmwares(FirmwareRequest request)
    {
        var res = await TryPostToWebApi<IEnumerable<FirmwareResponse>>($"{BaseUrl}firmware", request);
        // A failure yields an empty sequence, which looks the same to callers as a server that
        // lists no firmware.
        return res.IsSuccessful ? res.Response : Enumerable.Empty<FirmwareResponse>();
    }

    /// <summary>
    /// Both downloads return null on any failure, as DownloadFile does. The "D" format writes the
    /// enum's numeric value, so a member whose value is 2 gives "device=2".
    /// </summary>
    public Task<byte[]> DownloadFirmware(string name) => DownloadFile($"{BaseUrl}firmware/?name={name}");
    public Task<byte[]> DownloadManual(DeviceTypeManual deviceType) => DownloadFile($"{BaseUrl}manual/?device={deviceType:D}");

    public async Task<ActivationResponse> SendActivationRequest(ActivationRequest request)
    {
        var res = await TryPostToWebApi<ActivationResponse>($"{BaseUrl}activation", request);
        // On failure, callers receive a response built from a fixed cast ActivationResult value
        // rather than null. They must inspect the result, not test for null.
        return res.IsSuccessful ? res.Response : new ActivationResponse((ActivationResult)255);
    }

    public async Task<ActivationResponse> SendResendEmailRequest(CheckEmailActivationRequestV2 request)
    {
        var res = await TryPostToWebApi<ActivationResponse>($"{BaseUrl}activation/CheckEmailActivation", request);
        return res.IsSuccessful ? res.Response : new ActivationResponse((ActivationResult)255);
    }

    public async Task<ActivationResponse> CheckEmailPasswordResponse(CheckEmailActivationRequestV2 request)
    {
        var res = await TryPostToWebApi<ActivationResponse>($"{BaseUrl}CheckEmailActivation", request);
        return res.IsSuccessful ? res.Response : new ActivationResponse((ActivationResult)255);
    }

    public async Task<LegacyEmailResponse> GetEmailFromLegacyActivation(LegacyEmailRequest request)
    {
        var res = await TryPostToWebApi<LegacyEmailResponse>($"{BaseUrl}activation/legacy", request);
        return res.IsSuccessful ? res.Response : new LegacyEmailResponse(null);
    }

    public async Task<FeedbackResponse> SendFeedback(FeedbackRequest request)
    {
        var res = await TryPostToWebApi<FeedbackResponse>($"{BaseUrl}feedback", request);
        // Failure is reported through the Error property, which carries the message of the
        // exception held by the wrapper.
        return res.IsSuccessful ? res.Response : new FeedbackResponse { Error = res.Exception?.Message };
    }

    public async Task<InstantSurveyGetResponseV3> AskForInstantSurvey(InstantSurveyGetRequestV3 request)
    {
        var res = await TryPostToWebApi<InstantSurveyGetResponseV3>($"{BaseUrl}instantsurvey/ask", request);
        return res.IsSuccessful ? res.Response : new InstantSurveyGetResponseV3 { Error = res.Exception?.Message };
    }

    public async Task<InstantSurveySendResponseV3> SendInstantSurvey(InstantSurveySendRequestV3 request)
    {
        var res = await TryPostToWebApi<InstantSurveySendResponseV3>($"{BaseUrl}instantsurvey/save", request);
        return res.IsSuccessful ? res.Response : new InstantSurveySendResponseV3 { Error = res.Exception?.Message };
    }

    public async Task<AnalyticsResponse> SendAnalytics(AnalyticsRequest request)
    {
        // The AnalyticsResponse returned on failure has IsReceived set to false, so callers can
        // check that flag.
        var res = await TryPostToWebApi<AnalyticsResponse>($"{BaseUrl}analytics", request);

        if (res.IsSuccessful)
        {
            return res.Response;
        }

        return new AnalyticsResponse { IsReceived = false };
    }

    public async Task<AnalyticsResponseV4> SendAnalyticsV4(AnalyticsRequestV4 request)
    {
        // Posts to the same analytics endpoint as SendAnalytics; only the request and response
        // types differ.
        var res = await TryPostToWebApi<AnalyticsResponseV4>($"{BaseUrl}analytics", request);

        if (res.IsSuccessful)
        {
            return res.Response;
        }

        return new AnalyticsResponseV4 { IsReceived = false };
    }

    public async Task<ApplicationErrorResponse> SendError(ApplicationErrorRequest request)
    {
        var res = await TryPostToWebApi<ApplicationErrorResponse>($"{BaseUrl}errors", request);

        if (res.IsSuccessful)
        {
            return res.Response;
        }

        return new ApplicationErrorResponse { Saved = false };
    }

    public async Task<string> ComunicateActiveUser(string email)
    {
        var request = new CommunicationActiveUserRequest { Email = email };
        var res = await TryPostToWebApi<string>($"{BaseUrl}activeusercommunication", request);
        // Success and failure both return a string. On failure the string joins the exception
        // message with the inner exception's text, which is empty when there is no inner
        // exception.
        return res.IsSuccessful ? res.Response : $"{res.Exception?.Message} : {res.Exception?.InnerException}";
    }

    public async Task<ActivationResponse> RequestLicenseActivation(LicenseActivationRequest request)
    {
        // Any failure, whether an HTTP error, a token error or another exception, leads to the
        // default return below.
        var res = await TryPostToWebApi<ActivationResponse>($"{BaseUrl}activation/Licenses", request);

        if (res.IsSuccessful)
        {
            return res.Response;
        }

        switch (res.Exception)
        {
            case HttpRequestException httpRequestException:
                var e = ClientResources.WebApiGenericError;
                var statusCode = httpRequestException.StatusCode;
                break;
            case TokenAuthenticationException authException:
                var errorMessage = authException.ErrorMessage;
                break;
        }

        // ActivationResponse is a reference type, as the class constraint on the helper requires,
        // so this returns null.
        return default;
    }

    public async Task<LicenseAvailableResponse> IsLicenseAvailable(LicenseAvailableRequest request)
    {
        var res = await TryPostToWebApi<LicenseAvailableResponse>($"{BaseUrl}activation/LicenseAvailable", request);

        if (res.IsSuccessful)
        {
            return res.Response;
        }

        switch (res.Exception)
        {
            case HttpRequestException httpRequestException:
                var e = ClientResources.WebApiGenericError;
                var statusCode = httpRequestException.StatusCode;
                break;
            case TokenAuthenticationException authException:
                var errorMessage = authException.ErrorMessage;
                break;
        }

        // As in RequestLicenseActivation, every failure ends here with null.
        return default;
    }

    public async Task<HL7PatientResponse> GetHL7DemoPatient()
    {
        var res = await TryGetFromWebApi<HL7PatientResponse>($"{BaseUrl}hl7/patient");
        // The wrapper always carries a non-null exception on failure, so its message can be read
        // without a null check.
        return res.IsSuccessful ? res.Response : HL7PatientResponse.WithError(res.Exception.Message);
    }

    public async Task<HL7ResultsResponse> SendHL7DemoPatientResults(HL7ResultsRequest request)
    {
        var res = await TryPostToWebApi<HL7ResultsResponse>($"{BaseUrl}hl7/results", request);
        return res.IsSuccessful ? res.Response : HL7ResultsResponse.WithError(res.Exception.Message);
    }

    public async Task<SwitchVersionResponse> SwitchSoftwareVersion(SwitchVersionRequest request)
    {
        var res = await TryPostToWebApi<string>($"{BaseUrl}version/switchVersion", request);
        // The server's reply is read as a plain string and placed in Errors. Null is returned on
        // failure.
        return res.IsSuccessful ? new SwitchVersionResponse { Errors = res.Response } : null;
    }

    public async Task<UpdateResponse> SendUpdateRequest(UpdateRequest request)
    {
        var url = BaseUrl + "version/startup";

        var res = await TryPostToWebApi<UpdateResponse>(url, request);
        // On failure the wrapper's Response is null, so this returns null in that case and the
        // deserialized response otherwise.
        return res.Response != null ? res.Response : null;
    }

    #region Service API Call Utilities

    /// <summary>
    /// A null ErrorDescription means the token request succeeded. Otherwise the description becomes
    /// a TokenAuthenticationException without being logged. EnsureSuccessStatusCode turns any
    /// non-2xx status into an HttpRequestException. That exception is caught, logged and wrapped,
    /// and it is the HttpRequestException callers see in res.Exception.
    /// </summary>
    private async Task<ClientResponse<T>> TryGetFromWebApi<T>(string url) where T: class
    {
        try
        {
            var token = await TokenManager.GetToken();

            if (token.ErrorDescription == null)
            {
                // The token is applied to this shared client before each call, so every request
                // reuses client state set by the most recent authorized call.
                HttpClientUtility.SetClient(this, token.Result.Token);

                var response = await GetAsync(url);
                response.EnsureSuccessStatusCode();

                var obj = await HttpClientUtility.DeserializeResponse<T>(response);
                return ClientResponse<T>.Successful(obj);
            }

            return ClientResponse<T>.WithError(new TokenAuthenticationException(token.ErrorDescription));

        }
        catch (Exception e)
        {
            ValneviaLogger.WriteErrorLog(e);

            return ClientResponse<T>.WithError(e);
        }
    }

    /// <summary>
    /// Works like TryGetFromWebApi but sends a POST. The object is serialized by HttpClientUtility
    /// and sent as UTF-8 JSON, and non-2xx statuses, token errors and exceptions are turned into an
    /// error wrapper in the same way.
    /// </summary>
    private async Task<ClientResponse<T>> TryPostToWebApi<T>(string url, object objToPost) where T: class
    {
        try
        {
            var token = await TokenManager.GetToken();

            if (token.ErrorDescription == null)
            {
                HttpClientUtility.SetClient(this, token.Result.Token);

                var request = HttpClientUtility.SerializeRequest(objToPost);

                // Every POST target is written to the error log before sending.
                ValneviaLogger.WriteErrorLog("Request to:" + url);
                var response = await PostAsync(url, new StringContent(request, Encoding.UTF8, "application/json"));
                response.EnsureSuccessStatusCode();

                var obj = await HttpClientUtility.DeserializeResponse<T>(response);
                return ClientResponse<T>.Successful(obj);
            }

            return ClientResponse<T>.WithError(new TokenAuthenticationException(token.ErrorDescription));
        }
        catch (Exception e)
        {
            ValneviaLogger.WriteErrorLog(e);
            return ClientResponse<T>.WithError(e);
        }
    }

    /// <summary>
    /// Shares the token step with the other helpers but returns raw bytes and no wrapper. A token
    /// error and a caught exception both yield null, but only the exception is logged.
    /// </summary>
    private async Task<byte[]> DownloadFile(string url)
    {
        try
        {
            var token = await TokenManager.GetToken();

            if (token.ErrorDescription == null)
            {
                HttpClientUtility.SetClient(this, token.Result.Token);

                var response = await GetAsync(url);
                response.EnsureSuccessStatusCode();

                return await response.Content.ReadAsByteArrayAsync();
            }
        }
        catch (Exception e)
        {
            ValneviaLogger.WriteErrorLog(e);
        }

        return null;
    }

    #endregion

    /// <summary>
    /// Carries either a result or an exception. The private constructor forces use of the two
    /// factories: Successful leaves Exception null and WithError leaves Response null, so
    /// IsSuccessful matches which one is set.
    /// </summary>
    private class ClientResponse<T> where T: class
    {
        private ClientResponse(bool isSuccessful, T response, Exception exception)
        {
            IsSuccessful = isSuccessful;
            Response = response;
            Exception = exception;
        }

        internal bool IsSuccessful { get; init; }
        
        internal T Response { get; init; }
        
        internal Exception Exception { get; init; }

        /// <summary>
        /// Successful accepts a null response, so a successful call may still carry a null Response
        /// if deserialization produced none.
        /// </summary>
        internal static ClientResponse<T> Successful(T response) => new (true, response, null);
        internal static ClientResponse<T> WithError(Exception exception) => new (false, null, exception);
    }
}
