namespace IxvaNia.V3.NET;

public class AnalyticsRequestV3 : V2.AnalyticsRequestV2
{
    /// <summary>
    /// The primary user or author of this session
    /// </summary>
    public string? PrimaryAuthor { get; set; }

    /// <summary>
    /// The secondary user or author of this sessione, could be the secondary operator if the session is shared
    /// </summary>
    public string? SecondaryAuthor { get; set; }

    /// <summary>
    /// Storelimitlateral client library version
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

public class AnalyticsResponseV3 : V2.AnalyticsResponseV2
{
}
