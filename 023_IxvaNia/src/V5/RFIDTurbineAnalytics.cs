/*
 * Request, item and response for sending per-turbine trial counts, which the client posts to
 * rfid-turbine/analytics. NeedRefreshToken has no JsonProperty; the client sets it when a call
 * gets a 401 and no body.
 */
using Newtonsoft.Json;

namespace IxvaNia.V5;

/// <summary>Trials done with each RFID turbine, sent as analytics.</summary>
public class RFIDTurbineAnalyticsRequest
{
    [JsonProperty("turbines")]
    public List<RFIDTurbineUsage> Turbines { get; set; } = [];
}

public class RFIDTurbineUsage
{
    [JsonProperty("serial_number")]
    public string SerialNumber { get; set; }

    [JsonProperty("trial_count")]
    public int TrialCount { get; set; }
}

public class RFIDTurbineAnalyticsResponse
{
    [JsonProperty("success")]
    public bool Success { get; set; }

    public bool NeedRefreshToken { get; set; }

    [JsonProperty("errors")]
    public string Errors { get; set; }
}
