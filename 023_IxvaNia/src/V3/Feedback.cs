/*
 * Defines the V3 feedback request and response exchanged as JSON through Newtonsoft.Json. The
 * request extends the V2 feedback request with a rating, the client software version, the
 * operating system and the machine model, each written under its snake_case key. The response adds
 * nothing to the V2 response.
 */
using Newtonsoft.Json;
using V1 = IxvaNia.V1;
using V2 = IxvaNia.V2;

namespace IxvaNia.V3;

public class FeedbackRequestV3 : V2.FeedbackRequestV2
{
    /// <summary>
    /// Leaves every field at its default, so a deserializer can fill the object from JSON.
    /// </summary>
    public FeedbackRequestV3() : base()
    {
    }

    /// <summary>
    /// Fills the inherited V2 fields and the V3 fields from the arguments; the parameterless base
    /// constructor runs first.
    /// </summary>
    public FeedbackRequestV3(int windowEnum, bool? likeOrDisliked, string text,
                             string password, string username, int rating,
                             string softwareVersion, string oS, string systemModel,
                             int userControlEnum = 0)
    {
        WindowEnum = windowEnum;
        LikeOrDisliked = likeOrDisliked;
        Text = text;
        Password = password;
        UserName = username;
        Rating = rating;
        SoftwareVersion = softwareVersion;
        OS = oS;
        SystemModel = systemModel;
    }

    /// <summary>
    /// Values : 1->5
    /// </summary>
    [JsonProperty("rating")]
    public int Rating { get; set; }

    /// <summary>
    /// storelimitlateral client library version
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

/// <summary>
/// Same members as the V2 response.
/// </summary>
public class FeedbackResponseV3 : V2.FeedbackResponseV2
{
}
