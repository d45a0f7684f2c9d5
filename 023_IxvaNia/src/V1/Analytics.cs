using Newtonsoft.Json;

namespace IxvaNia.V1;

public class AnalyticsRequest
{
    /// <summary>
    /// Calling program name and version
    /// </summary>
    [JsonProperty("username")]
    public string? UserName { get; set; }

    /// <summary>
    /// Analytics identifier of this installation
    /// </summary>
    [JsonProperty("password")]
    public string? Password { get; set; }
}

public class AnalyticsResponse
{
    [JsonProperty("is_received")]
    public bool IsReceived { get; set; }
}
