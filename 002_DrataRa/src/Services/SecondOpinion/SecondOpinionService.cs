// The second-opinion server: a spirometry session (patient, session, tests) is sent for a doctor's second opinion and
// its status read back. Its address is the setting DRATARA_SECONDOPINION_URL (environment), by default the local
// stand-in; using it needs the second-opinion licence, which the maker's web API grants.
using System.Net.Http;
using System.Text;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using SyviVia.Enums;
using BradeRio;
using DrataRa.Helpers.Utilities;
using DrataRa.Services.Activation;
using DrataRa.Services.DbAppContextFactory.Interface;
using IxvaNia.Services.Activation;

namespace DrataRa.Services.SecondOpinion;

public class SecondOpinionService : ISecondOpinionService
{
    private readonly HttpClient _httpClient = new();
    private readonly IAvailableLicensesService _availableLicensesService;
    private readonly IAppContextFactory _appContextFactory;
    /// <summary>
    /// The trailing slash is removed once, so every request and every browser link joins paths with
    /// a single "/".
    /// </summary>
    private readonly string _baseUrl = (Environment.GetEnvironmentVariable("DRATARA_SECONDOPINION_URL") ?? "http://127.0.0.1:5090/secondopinion").TrimEnd('/');

    public SecondOpinionService(IAvailableLicensesService availableLicensesService, IAppContextFactory appContextFactory)
    {
        _availableLicensesService = availableLicensesService;
        _appContextFactory = appContextFactory;
    }

    /// <summary>
    /// Any response other than the two connection errors, including one that grants no licence,
    /// gives ConnectionOK. The third value is the date that IsLicenseAvailable returns.
    /// </summary>
    public async Task<(AvailableLicensesResponse response, SecondOpinionConnectionStatus connectionStatus, DateTime? activationDate)> IsAvailable()
    {
        var (response, expiringDate) = await _availableLicensesService.IsLicenseAvailable(LicenseTypes.Spiro);
        var connectionStatus = response switch
        {
            AvailableLicensesResponse.APIConnectionError => SecondOpinionConnectionStatus.InternalAPIError,
            AvailableLicensesResponse.InternetConnectionError => SecondOpinionConnectionStatus.NoInternetConnection,
            _ => SecondOpinionConnectionStatus.ConnectionOK
        };
        return (response, connectionStatus, expiringDate);
    }

    public async Task<(SecondOpinionSendSessionResponse secondOpinionRequest, SecondOpinionConnectionStatus secondOpinionConnection, string requestId)> SendSessionById(int sessionId)
    {
        // The context belongs to this method and is disposed when it returns.
        await using var context = _appContextFactory.GetAppContext();
        // Patient and Trials are loaded eagerly, so the mapping and GetEnabledAndUndeletedTrials
        // work on data already in memory.
        SessionSpiro session = await context.Set<SessionSpiro>().Include(s => s.Patient).Include(s => s.Trials).SingleOrDefaultAsync(s => s.Id == sessionId);
        // An unknown id returns InternalAPIError and sends nothing.
        if (session == null)
            return (null, SecondOpinionConnectionStatus.InternalAPIError, null);

        // The body is {patient, session, tests}, with tests as an array of the mapped trials.
        var request = new
        {
            patient = MapperUtility.Map<PatientDto>(session.Patient),
            session = MapperUtility.Map<SessionDto>(session),
            tests = session.GetEnabledAndUndeletedTrials().Select(MapperUtility.Map<TestDto>).ToArray()
        };
        // Every failure comes back as a status, never as an exception, so answer is then null.
        var (answer, status) = await Send<SecondOpinionSendSessionResponse>(HttpMethod.Post, "sessions", request);
        // The request id is null whenever the send failed.
        return (answer, status, answer?.Pd_id);
    }

    public async Task<(SecondOpinionSessionStatus secondOpinionStatusResponse, SecondOpinionConnectionStatus secondOpinionConnection)> GetSessionStatusById(int requestId)
    {
        // The id is placed in the path, as in "sessions/42".
        return await Send<SecondOpinionSessionStatus>(HttpMethod.Get, $"sessions/{requestId}");
    }

    public async Task<(SecondOpinionSessionStatus[] secondOpinionStatusResponse, SecondOpinionConnectionStatus secondOpinionConnection)> GetAllSessionStatus(DateTime last_request)
    {
        // Only the date part is sent; the time of day in last_request is dropped.
        return await Send<SecondOpinionSessionStatus[]>(HttpMethod.Get, $"sessions?last_request={last_request:yyyy-MM-dd}");
    }

    /// <summary>
    /// The same base address serves as the API and as the web app the browser opens.
    /// </summary>
    public void RedirectToSecondOpinionWebApp() => BrowseUrlUtility.OpenUrlWithExternalBrowser(_baseUrl);

    public void RedirectToBuySecondOpinionInMyVALNEVIA() => BrowseUrlUtility.OpenUrlWithExternalBrowser(_baseUrl + "/buy");

    public void RedirectToSecondOpinionInfo() => BrowseUrlUtility.OpenUrlWithExternalBrowser(_baseUrl + "/info");

    /// <summary>
    /// T is always a reference type here, so default is null. HttpRequestException and
    /// JsonException are mapped to statuses; other exceptions, such as a timeout, propagate.
    /// </summary>
    private async Task<(T, SecondOpinionConnectionStatus)> Send<T>(HttpMethod method, string endpoint, object body = null)
    {
        try
        {
            using var message = new HttpRequestMessage(method, $"{_baseUrl}/{endpoint}");
            if (body != null)
                message.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            using var response = await _httpClient.SendAsync(message);
            // Any status that is not a success, client or server, is reported as InternalAPIError
            // without reading the body.
            if (!response.IsSuccessStatusCode)
                return (default, SecondOpinionConnectionStatus.InternalAPIError);
            return (JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync()), SecondOpinionConnectionStatus.ConnectionOK);
        }
        catch (HttpRequestException)
        {
            return (default, SecondOpinionConnectionStatus.NoInternetConnection);
        }
        catch (JsonException)
        {
            return (default, SecondOpinionConnectionStatus.CommunicationAPIError);
        }
    }
}
