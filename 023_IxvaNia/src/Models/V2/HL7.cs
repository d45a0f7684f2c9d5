using Newtonsoft.Json;

namespace IxvaNia.Models.V2;

/// <summary>
/// Authentication sent to an HL7 web service
/// </summary>
public class HL7AuthenticationRequest
{
    public HL7AuthenticationRequest(string username, string password)
    {
        Username = username;
        Password = password;
    }

    [System.Text.Json.Serialization.JsonPropertyName("username")]
    [JsonProperty("username")]
    public string Username { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("password")]
    [JsonProperty("password")]
    public string Password { get; set; }
}

/// <summary>
/// HL7 demo patient as a message in HL7 v2 text
/// </summary>
public class HL7PatientResponse
{
    [JsonProperty("patient")]
    public string? Patient { get; set; }

    public string? ErrorMessage { get; set; }

    public static HL7PatientResponse WithError(string error) => new() { ErrorMessage = error };
}

public class HL7ResultsRequest
{
    /// <summary>
    /// Results of the HL7 demo patient in HL7 v2 text
    /// </summary>
    [JsonProperty("hl7")]
    public string? Hl7 { get; set; }

    /// <summary>
    /// Report in base 64
    /// </summary>
    [JsonProperty("pdf")]
    public string? Pdf { get; set; }
}

public class HL7ResultsResponse
{
    [JsonProperty("saved")]
    public bool Saved { get; set; }

    public string? ErrorMessage { get; set; }

    public static HL7ResultsResponse WithError(string error) => new() { ErrorMessage = error };
}
