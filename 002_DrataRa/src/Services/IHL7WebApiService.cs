/*
 * Declares the HL7 web API contract: getting an authentication token, fetching a patient and
 * sending results, each against a base URL the caller supplies.
 */
using IxvaNia.Models.V2;
using IxvaNia.Models.V3;
using System.Threading.Tasks;

namespace DrataRa.Services
{
    public interface IHL7WebApiService
    {
        Task<HL7AuthenticationResponseV3> GetHL7AuthenticationToken(string baseUrl, string username, string password);
        Task<HL7PatientResponseV3> GetHL7Patient(string baseUrl);
        Task<HL7ResultsResponse> SendHL7Results(string baseUrl, HL7ResultsRequestV3 request);
    }
}
