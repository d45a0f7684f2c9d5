// The Dortario patient-list server, at the address its connection settings give.
using BradeRio;

namespace DrataRa.Services.Dortario.Utilities;

public class DortarioService : IDortarioService
{
    /// <summary>
    /// BaseUrl stays null until SetBaseUrl is called, and every request builds its URL from it, so
    /// SetBaseUrl must come first.
    /// </summary>
    private readonly InteroperabilityHttpClient _client = new();

    public void SetBaseUrl(string baseUrl) => _client.BaseUrl = baseUrl;

    /// <summary>
    /// Sends only username and password; on success, the bearer token is kept on this client for
    /// later calls.
    /// </summary>
    public Task<bool> Authenticate(string username, string password) => InteroperabilityHttpClient.Ended(() => _client.Authenticate(new { username, password }));

    public Task<List<Patient>?> GetPatients() => InteroperabilityHttpClient.Ended(() => _client.GetPatients());

    public Task<bool> SendSpirometryResults(Patient patient, SessionSpiro spiroSession) => InteroperabilityHttpClient.Ended(() => _client.SendSpirometryResults(patient, spiroSession));
}
