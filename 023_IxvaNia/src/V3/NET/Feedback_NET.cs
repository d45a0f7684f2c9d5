using V1 = IxvaNia.V1.NET;

namespace IxvaNia.V3.NET;

/// <summary>
/// Sent data with api version 3
/// </summary>
public class FeedbackRequestV3 : V2.FeedbackRequestV2
{
    public FeedbackRequestV3() : base()
    {
    }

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
    public int Rating { get; set; }

    /// <summary>
    /// storelimitlateral client library version
    /// </summary>
    public string? SoftwareVersion { get; set; }

    /// <summary>
    /// Operating system running the client
    /// </summary>
    public string? OS { get; set; }

    /// <summary>
    /// Spiro machine model
    /// </summary>
    public string? SystemModel { get; set; }
}

/// <summary>
/// Response data with api version 3
/// </summary>
public class FeedbackResponseV3 : V2.FeedbackResponseV2
{
}
