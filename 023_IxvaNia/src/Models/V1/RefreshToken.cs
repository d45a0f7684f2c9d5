using Newtonsoft.Json;

namespace IxvaNia.Models.V1;

/// <summary>
/// Asks the web API to forget a refresh token (sign-out)
/// </summary>
public class DeleteRefreshTokenRequest
{
    [JsonProperty("refresh_token")]
    public string? RefreshToken { get; set; }
}

public class DeleteRefreshTokenResponse
{
    /// <summary>
    /// Error message, null or empty if the token was deleted
    /// </summary>
    [JsonProperty("errors")]
    public string? ErrorMessage { get; set; }

    public bool NeedRefreshToken { get; set; } = false;
}
