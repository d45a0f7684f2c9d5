using Newtonsoft.Json;

namespace IxvaNia.V1;

public class FeedbackResponse
{
    [JsonProperty("saved")]
    public bool Saved { get; set; }

    /// <summary>
    /// Error message or null if the call was successful
    /// </summary>
    [JsonProperty("error")]
    public string? Error { get; set; }

    /// <summary>
    /// Stores if the client need to be log in again
    /// </summary>
    public bool NeedRefreshToken { set; get; } = false;
}

public class FeedbackRequest
{
    /// <summary>
    /// Window the feedback was given from
    /// </summary>
    [JsonProperty("window_enum")]
    public int WindowEnum { get; set; }

    [JsonProperty("like_or_disliked")]
    public bool? LikeOrDisliked { get; set; }

    [JsonProperty("text")]
    public string? Text { get; set; }

    [JsonProperty("password")]
    public string? Password { get; set; }

    [JsonProperty("username")]
    public string? UserName { get; set; }
}
