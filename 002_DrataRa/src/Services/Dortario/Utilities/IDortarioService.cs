/*
 * Declares the Dortario client contract: setting a base URL, authenticating, fetching patients
 * (the list may be null), and sending spirometry results.
 */
using BradeRio;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DrataRa.Services.Dortario.Utilities;

public interface IDortarioService
{
    void SetBaseUrl(string baseUrl);
    Task<bool> Authenticate(string username, string password);
    Task<List<Patient>?> GetPatients();
    Task<bool> SendSpirometryResults(Patient patient, SessionSpiro spiroSession);
}
