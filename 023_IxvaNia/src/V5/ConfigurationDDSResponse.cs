using Newtonsoft.Json;

namespace IxvaNia.V5;

public class ConfigurationDDSResponse
{
    /// <summary>
    /// DDS configurations file content, as it is saved
    /// </summary>
    [JsonProperty("configurations")]
    public string? Configurations { get; set; }

    public bool NeedRefreshToken { set; get; } = false;

    [JsonProperty("errors")]
    public string Errors { set; get; } = "";
}
