/*
 * Declares the DDS client contract: setting its configuration, authenticating with a username,
 * password and access token, fetching patients, and sending a patient's spirometry results.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using BradeRio;
using DrataRa.Models.Services.DDS;

namespace DrataRa.Services.DDS.Utilities;

public interface IDDSService
{
    Task<bool> Authenticate(string username, string password, string accessToken);
    Task<List<Patient>> GetPatients();
    Task<bool> SendSpirometryResults(Patient patient, SessionSpiro spiroSession);
    void SetDDSConfiguration(DDSConfiguration config);
}
