using Newtonsoft.Json;

namespace IxvaNia.V5;

public class PlatinumResponse
{
    /// <summary>
    /// Platinum status
    /// </summary>
    [JsonProperty("status")]
    public PlatinumResult PlatinumResult { get; set; } = PlatinumResult.Unknown;

    /// <summary>
    /// Only received if license is renewable
    /// </summary>
    [JsonProperty("expires_at")]
    public DateTime ExpiresAt { set; get; } = DateTime.MinValue;

    /// <summary>
    /// Server provided textual info, for the moment used when the Platinum is not available or already used
    /// </summary>
    [JsonProperty("message")]
    public string? Message { set; get; } = null;
    
    /// <summary>
    /// If valid shoes the remaining license to be used
    /// </summary>
    [JsonProperty("remaining")]
    public int Remaining { set; get; } = 0;

    /// <summary>
    /// If valid show the total license usable in this platinum program it was used only for statical purpose
    /// </summary>
    [JsonProperty("total")]
    public int Total { set; get; } = 0;

    /// <summary>
    /// True if the license is a renewed license from an expired license
    /// </summary>
    [JsonProperty("is_renewed")]
    public bool IsRenewed { set; get; } = false;

    public bool NeedRefreshToken { set; get; } = false;

    /// <summary>
    /// Error message in case of error if empty means the call was successful
    /// </summary>
    [JsonProperty("errors")]
    public string Errors { set; get; } = string.Empty;
}
