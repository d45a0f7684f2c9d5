/*
 * Request and response shapes for the activation and licence calls, serialized with
 * Newtonsoft.Json under the snake_case names set by JsonProperty. LicenseActivationRequest and
 * LicenseAvailableRequest extend ActivationRequest, so their JSON carries email, program_id and
 * language next to their own fields.
 */
using IxvaNia.Services.Activation;
using Newtonsoft.Json;

namespace IxvaNia.V1;

/// <summary>
/// Without a string enum converter, Newtonsoft.Json reads and writes these values as numbers, so
/// the explicit 0 and 1 are the values on the wire.
/// </summary>
public enum ActivationResult
{
    OK = 0,
    Denied = 1
}

public class ActivationRequest
{
    /// <summary>
    /// The empty constructor lets a JSON deserializer build the object and then fill it through the
    /// setters.
    /// </summary>
    public ActivationRequest() { }

    public ActivationRequest(string email, string programId, string language)
    {
        Email = email;
        ProgramId = programId;
        Language = language;
    }

    [JsonProperty("email")]
    public string Email { get; set; }

    [JsonProperty("program_id")]
    public string ProgramId { get; set; }

    [JsonProperty("language")]
    public string Language { get; set; }
}

public class ActivationResponse
{
    public ActivationResponse() { }

    public ActivationResponse(ActivationResult result)
    {
        Result = result;
    }

    [JsonProperty("result")]
    public ActivationResult Result { get; set; }

    [JsonProperty("message")]
    public string? Message { get; set; }
}

public class LegacyEmailRequest
{
    [JsonProperty("program_id")]
    public string ProgramId { get; set; }
}

public class LegacyEmailResponse
{
    public LegacyEmailResponse() { }

    public LegacyEmailResponse(string email)
    {
        Email = email;
    }

    /// <summary>
    /// E-mail of the legacy activation, null if none
    /// </summary>
    [JsonProperty("email")]
    public string? Email { get; set; }
}

public class LicenseActivationRequest : ActivationRequest
{
    public LicenseActivationRequest(string email, string programId, string licenseCode, string language) : base(email, programId, language)
    {
        LicenseCode = licenseCode;
    }

    [JsonProperty("license_code")]
    public string LicenseCode { get; set; }

    /// <summary>
    /// These machine details are not set by the constructor and stay null unless assigned
    /// afterwards.
    /// </summary>
    [JsonProperty("pc_name")]
    public string? PCName { get; set; }

    [JsonProperty("os")]
    public string? OS { get; set; }

    [JsonProperty("system_model")]
    public string? SystemModel { get; set; }
}

public class LicenseAvailableRequest : ActivationRequest
{
    public LicenseAvailableRequest(string email, string programId, LicenseTypes licenseType, string language) : base(email, programId, language)
    {
        LicenseType = licenseType;
    }

    /// <summary>
    /// With default Newtonsoft.Json settings the enum is sent as its number, so Spiro goes out as
    /// 0.
    /// </summary>
    [JsonProperty("license_type")]
    public LicenseTypes LicenseType { get; set; }
}

public class LicenseAvailableResponse
{
    [JsonProperty("is_successful")]
    public bool IsSuccessful { get; set; }

    [JsonProperty("expiring_date")]
    public DateTime? ExpiringDate { get; set; }

    [JsonProperty("message")]
    public string? Message { get; set; }
}
