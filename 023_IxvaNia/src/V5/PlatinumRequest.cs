/*
 * Request body with a license number and program id, serialized as license_number and program_id;
 * the client posts it to platinum.
 */
using Newtonsoft.Json;

namespace IxvaNia.V5;

public class PlatinumRequest
{
    public PlatinumRequest(string licenseNumber, string programId)
    {
        LicenseNumber = licenseNumber;
        ProgramId = programId;
    }

    [JsonProperty("license_number")]
    public string LicenseNumber { get; set; }

    [JsonProperty("program_id")]
    public string ProgramId { get; set; }
}
