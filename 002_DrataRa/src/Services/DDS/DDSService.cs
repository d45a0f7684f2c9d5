// The DDS patient-list server: its address is the setting DRATARA_DDS_URL (environment), by default the local stand-in.
using BradeRio;
using DrataRa.Models.Services.DDS;

namespace DrataRa.Services.DDS.Utilities;

public class DDSService : IDDSService
{
    /// <summary>
    /// The environment variable is read once, when the instance is built; when it is unset, the
    /// local address is used.
    /// </summary>
    private readonly InteroperabilityHttpClient _client = new()
    {
        BaseUrl = Environment.GetEnvironmentVariable("DRATARA_DDS_URL") ?? "http://127.0.0.1:5090/dds"
    };

    /// <summary>
    /// Stays null until SetDDSConfiguration is called; Authenticate then sends null region and
    /// environment.
    /// </summary>
    private DDSConfiguration _configuration;

    public Task<bool> Authenticate(string username, string password, string accessToken)
    {
        // Username, password, token, region and environment travel as one JSON object. Ended
        // blocks this thread until the request has finished.
        return InteroperabilityHttpClient.Ended(() => _client.Authenticate(new { username, password, accessToken, region = _configuration?.Region, environment = _configuration?.Environment }));
    }

    public Task<List<Patient>> GetPatients() => InteroperabilityHttpClient.Ended(() => _client.GetPatients());

    public Task<bool> SendSpirometryResults(Patient patient, SessionSpiro spiroSession) => InteroperabilityHttpClient.Ended(() => _client.SendSpirometryResults(patient, spiroSession));

    /// <summary>
    /// Only later calls to Authenticate read the new configuration.
    /// </summary>
    public void SetDDSConfiguration(DDSConfiguration config) => _configuration = config;
}
