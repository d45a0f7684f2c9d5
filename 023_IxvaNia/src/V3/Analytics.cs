using Newtonsoft.Json;
using V2 = IxvaNia.V2;

namespace IxvaNia.V3;

public class AnalyticsRequestV3 : V2.AnalyticsRequestV2
{
    /// <summary>
    /// The primary user or author of this session
    /// </summary>
    [JsonProperty("primary_author")]
    public string? PrimaryAuthor { get; set; }

    /// <summary>
    /// The secondary user or author of this sessione, could be the secondary operator if the session is shared
    /// </summary>
    [JsonProperty("secondary_author")]
    public string? SecondaryAuthor { get; set; }

    /// <summary>
    /// Storelimitlateral client library version
    /// </summary>
    [JsonProperty("software_version")]
    public string? SoftwareVersion { get; set; }

    /// <summary>
    /// Operating system running the client
    /// </summary>
    [JsonProperty("os")]
    public string? OS { get; set; }

    /// <summary>
    /// Spiro machine model
    /// </summary>
    [JsonProperty("system_model")]
    public string? SystemModel { get; set; }
}

public class AnalyticsResponseV3 : V2.AnalyticsResponseV2
{
}
