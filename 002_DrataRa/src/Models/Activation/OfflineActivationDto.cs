/*
 * Shapes the JSON of an offline activation: program, activation code, user name, an optional
 * platinum licence with expiry, and allowed device serial numbers, mapped to snake_case keys by
 * System.Text.Json attributes.
 */
using System;
using System.Text.Json.Serialization;
using DrataRa.Models.Customization;

namespace DrataRa.Models.Activation;

public class OfflineActivationDto
{
    [JsonPropertyName("program_id")]
    
    public string ProgramId { get; set; }

    [JsonPropertyName("activation_code")]
    public string ActivationCode { get; set; }
    
    [JsonPropertyName("user_name")]
    public string UserName { get; set; }
    
    [JsonPropertyName("platinum_licence")]
    public OfflinePlatinumActivationLicenceDto PlatinumLicence { get; set; }

    /// <summary>
    /// Has no name attribute, so System.Text.Json reads it under the key "Restrictions" by default.
    /// </summary>
    public OfflineRestrictionsDto Restrictions { get; set; }
}

public class OfflinePlatinumActivationLicenceDto
{
    public string Code { get; set; }

    public DateTime? Expires { get; set; }
}

public class OfflineRestrictionsDto
{
    [JsonPropertyName("allowed_serial_numbers")]
    public AllowedSerialNumbers[] DeviceSerialNumbers { get; set; }
}
