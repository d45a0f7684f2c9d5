using BradeRio;
using Newtonsoft.Json;

namespace DrataRa.Models.Services.DDS;

public class DDSConfiguration
{
    /// <summary>
    /// Interoperability provider ID
    /// </summary>
    [JsonProperty("interoperability_id")]
    public byte InteroperabilityId { get; set; }

    /// <summary>
    /// Interoperability provider name
    /// </summary>
    [JsonProperty("provider_name")]
    public string ProviderName { get; set; }

    /// <summary>
    /// Interoperability service region
    /// </summary>
    [JsonProperty("region")]
    public string Region { get; set; } = "fr";

    /// <summary>
    /// Interoperability service environment
    /// </summary>
    [JsonProperty("environment")]
    public string Environment { get; set; } = "production";

    /// <summary>
    /// Is Platinum required for DDS server
    /// </summary>
    [JsonProperty("is_platinum_required")]
    public bool IsPlatinumRequired { get; set; } = true;

    [JsonProperty("default_exported_pdf_type")]
    public PrintType? DefaultExportedPDFType { get; set; }

    [JsonProperty("delete_patients_after_hours")]
    public int? DeletePatientsAfterHours { get; set; }
}
