using V3 = IxvaNia.V3.NET;

namespace IxvaNia.V4.NET;

public class AnalyticsRequestV4 : V3.AnalyticsRequestV3
{
    public int DbSizeInMB { get; set; } = -1;
    public string CountryISO { set; get; } = string.Empty;
    public string ProgramId { set; get; } = string.Empty;
}

public class AnalyticsResponseV4 : V3.AnalyticsResponseV3
{
    /// <summary>
    /// Stores if the client need to be log in again
    /// </summary>
    public bool NeedRefreshToken { set; get; } = false;

    /// <summary>
    /// Error message in case of error if empty means the call was successful
    /// </summary>
    public string Errors { set; get; } = string.Empty;
}
