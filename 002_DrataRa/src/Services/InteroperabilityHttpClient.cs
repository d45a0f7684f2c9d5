// JSON over HTTP for the patient-list servers (DDS, Dortario): sign-in token, patient list, spirometry results.
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using BradeRio;
using DrataRa.Exceptions;

namespace DrataRa.Services;

public class InteroperabilityHttpClient
{
    /// <summary>
    /// Cyclic references, such as an entity that points back to its owner, are skipped while
    /// serializing instead of making it throw.
    /// </summary>
    private static readonly JsonSerializerSettings JsonSettings = new() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };
    /// <summary>
    /// One HttpClient for each instance, so the bearer header that Authenticate sets applies only
    /// to later calls through this same instance.
    /// </summary>
    private readonly HttpClient _httpClient = new();

    public string BaseUrl { get; set; }

    /// <summary>Runs a call to its end (on the thread pool) before giving back its task: the patient-list units of work read only ended calls</summary>
    public static Task<T> Ended<T>(Func<Task<T>> call)
    {
        // The call runs on the thread pool, and WaitAny blocks the caller until it finishes. The
        // returned task is therefore already complete: faulted when the call threw, so awaiting it
        // rethrows that exception.
        var task = Task.Run(call);
        Task.WaitAny(task);
        return task;
    }

    public async Task<bool> Authenticate(object credentials)
    {
        try
        {
            // A status that is not a success throws an HttpRequestException that carries the
            // status code, and Failure maps that code.
            var response = (await _httpClient.PostAsync(Url("auth"), Content(credentials))).EnsureSuccessStatusCode();
            // The body is expected to be {"token": "..."}; a missing or empty token returns false
            // and leaves the header unchanged.
            string token = JsonConvert.DeserializeAnonymousType(await response.Content.ReadAsStringAsync(), new { token = "" })?.token;
            if (string.IsNullOrEmpty(token))
                return false;
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return true;
        }
        catch (HttpRequestException e)
        {
            throw Failure(e, DDSCommunicationError.AUTHENTICATION_NETWORK_ERROR, DDSCommunicationError.AUTHENTICATION_UNAUTHORIZED, DDSCommunicationError.AUTHENTICATION_FORBIDDEN);
        }
    }

    public async Task<List<Patient>> GetPatients()
    {
        try
        {
            // GetStringAsync throws on a status that is not a success. A 404 maps to
            // GET_PATIENTS_HAS_NO_PATIENTS, the only call that passes notFound.
            return JsonConvert.DeserializeObject<List<Patient>>(await _httpClient.GetStringAsync(Url("patients")), JsonSettings);
        }
        catch (HttpRequestException e)
        {
            throw Failure(e, DDSCommunicationError.GET_PATIENTS_NETWORK_ERROR, DDSCommunicationError.GET_PATIENTS_UNAUTHORIZED, DDSCommunicationError.GET_PATIENTS_FORBIDDEN, DDSCommunicationError.GET_PATIENTS_HAS_NO_PATIENTS);
        }
    }

    public async Task<bool> SendSpirometryResults(Patient patient, SessionSpiro spiroSession)
    {
        // patientId falls back to the patient's Code when InteroperabilityId is null. best and
        // bestPost are null when their source list is null, because of the null-conditional
        // Select.
        var results = new
        {
            patientId = patient.InteroperabilityId ?? patient.Code,
            sessionDate = spiroSession.DateAndTime,
            best = spiroSession.SpirometryDetails.BestAndPredictedValues?.Select(p => new { code = p.Code.ToString(), value = p.MeasuredValue, predicted = p.PredictedValue }),
            bestPost = spiroSession.SpirometryDetails.BestPostValues?.Select(p => new { code = p.Code.ToString(), value = p.MeasuredValue }),
            interpretation = spiroSession.SpirometryDetails.InterpretationPre.ToString()
        };
        try
        {
            (await _httpClient.PostAsync(Url("results"), Content(results))).EnsureSuccessStatusCode();
            // Any other exception, such as a JSON or timeout error, is not caught here and reaches
            // the caller as it is.
            return true;
        }
        catch (HttpRequestException e)
        {
            throw Failure(e, DDSCommunicationError.SEND_RESULTS_NETWORK_ERROR, DDSCommunicationError.SEND_RESULTS_UNAUTHORIZED, DDSCommunicationError.SEND_RESULTS_FORBIDDEN);
        }
    }

    /// <summary>What the callers' ManageApiException reads of a failed call: no answer, or the server's refusal</summary>
    private static DDSCommunicationException Failure(HttpRequestException e, DDSCommunicationError network, DDSCommunicationError unauthorized, DDSCommunicationError forbidden, DDSCommunicationError? notFound = null) => e.StatusCode switch
    {
        null => new(network),
        HttpStatusCode.Unauthorized => new(unauthorized),
        HttpStatusCode.Forbidden => new(forbidden),
        HttpStatusCode.NotFound when notFound != null => new(notFound.Value),
        _ => new()
    };

    private string Url(string endpoint) => BaseUrl.TrimEnd('/') + "/" + endpoint;

    /// <summary>
    /// Request bodies use the same settings as responses, so loops are skipped in both directions.
    /// </summary>
    private static StringContent Content(object body) => new(JsonConvert.SerializeObject(body, JsonSettings), Encoding.UTF8, "application/json");
}
