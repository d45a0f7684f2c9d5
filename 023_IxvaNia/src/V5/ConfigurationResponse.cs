using Newtonsoft.Json;

namespace IxvaNia.V5;

public class ConfigurationResponse
{
    /// <summary>
    /// List of available advertisements
    /// </summary>
    [JsonProperty("advertisements")]
    public List<Advertisement>? Advertisements { get; set; } = null;

    /// <summary>
    /// User custom configuration
    /// </summary>
    [JsonProperty("custom_configuration")]
    public string? CustomConfiguration { get; set; } = null;

    /// <summary>
    /// Stores if the client need to be log in again
    /// </summary>
    public bool NeedRefreshToken { set; get; } = false;

    /// <summary>
    /// Error message in case of error if empty means the call was successful
    /// </summary>
    [JsonProperty("errors")]
    public string Errors { set; get; } = "";
}
