using Newtonsoft.Json;

namespace IxvaNia.V5;

public class OmnidocCreateSessionRequest
{
    [JsonProperty("patient")]
    public OmnidocPatient? Patient { get; set; }

    [JsonProperty("context")]
    public OmnidocContext? Context { get; set; }

    [JsonProperty("pdf")]
    public string? Pdf { get; set; }

    [JsonProperty("pdf_filename")]
    public string? PdfFilename { get; set; }
}

public class OmnidocPatient
{
    [JsonProperty("first_name")]
    public string? FirstName { get; set; } = null;

    [JsonProperty("last_name")]
    public string? LastName { get; set; } = null;

    [JsonProperty("gender")]
    public string? Gender { get; set; } = null;

    [JsonProperty("birth_date")]
    public string? BirthDate { get; set; } = null; // Format should be doc.formatters.dateIsoToLocal(new Date) "YYYY-MM-DD"
}

public class OmnidocContext
{
    [JsonProperty("height")]
    public double? Height { get; set; } = null; // Centimetrer

    [JsonProperty("weight")]
    public double? Weight { get; set; } = null; // Kilograms

    [JsonProperty("ethnic_group")]
    public string? EthnicGroup { get; set; } = null; // F/A (Afroamericano)
}

public class OmnidocCreateSessionResponse
{
    /// <summary>
    /// Errors returned by the server, in practice a list of error in the DataField of the OmniDoc object
    /// </summary>
    [JsonProperty("errors")]
    public OmnidocErrors? Errors { get; set; } = null;

    [JsonProperty("message")]
    public string? Message { get; set; } = null;

    [JsonProperty("redirect_url")]
    public string? RedirectUrl { get; set; } = null;

    [JsonProperty("id")]
    public string? Id { get; set; } = null;

    public bool NeedRefreshToken { get; set; } = false;

    /// <summary>
    /// Omnidoc errors structure
    /// </summary>
    public class OmnidocErrors
    {
        [JsonProperty("data")]
        public List<string> Data { get; set; } = [];
    }
}
