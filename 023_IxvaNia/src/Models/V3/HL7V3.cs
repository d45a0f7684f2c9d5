using System.Text.Json.Serialization;

namespace IxvaNia.Models.V3;

public class HL7AuthenticationResponseV3
{
    [JsonPropertyName("access_token")]
    public string? AccessToken { get; set; }

    public string? ErrorMessage { get; set; }

    public static HL7AuthenticationResponseV3 WithError(string error) => new() { ErrorMessage = error };
}

public class HL7PatientResponseV3
{
    /// <summary>
    /// Patient as a message in HL7 v2 text
    /// </summary>
    public string? Patient { get; set; }

    public string? ErrorMessage { get; set; }

    public static HL7PatientResponseV3 WithError(string error) => new() { ErrorMessage = error };
}

public class HL7ResultsRequestV3
{
    public HL7ResultsObjectV3 results { get; set; }
}

public class HL7ResultsObjectV3
{
    /// <summary>
    /// Sessions in HL7 v2 text
    /// </summary>
    public string hl7 { get; set; }

    /// <summary>
    /// Merged report in base 64
    /// </summary>
    public string pdf { get; set; }
}
