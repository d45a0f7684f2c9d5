using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using V3 = IxvaNia.V3;
namespace IxvaNia.V4;

public class AnalyticsRequestV4 : V3.AnalyticsRequestV3
{
    /// <summary>
    /// Space used by the StoreLimitLaterl application
    /// </summary>
    [JsonProperty("db_size_in_mb")]
    public int DbSizeInMB { get; set; } = -1;

    /// <summary>
    /// Abbreviated country nickname
    /// </summary>
    [MaxLength(3)]
    [JsonProperty("country_iso")]
    public string CountryISO { set; get; } = string.Empty;

    /// <summary>
    /// Unique program identifier associated to the program storelimitlateral client library
    /// </summary>
    [JsonProperty("program_id")]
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
