using Newtonsoft.Json;

namespace IxvaNia.Models.V5;

public class SwitchVersionResponse
{
    /// <summary>
    /// Stores if the client need to be log in again
    /// </summary>
    public bool NeedRefreshToken { set; get; } = false;

    /// <summary>
    /// Error message in case of error if empty means the call was successful
    /// </summary>
    [JsonProperty("errors")]
    public string Errors { set; get; } = "";
}

public class SendHardwareLogsRequest
{
    public SendHardwareLogsRequest(string[] logs, string deviceType, string firmwareVersion, byte hardwareVersion)
    {
        Logs = logs;
        DeviceType = deviceType;
        FirmwareVersion = firmwareVersion;
        HardwareVersion = hardwareVersion;
    }

    [JsonProperty("logs")]
    public string[] Logs { get; set; }

    [JsonProperty("device_type")]
    public string DeviceType { get; set; }

    [JsonProperty("firmware_version")]
    public string FirmwareVersion { get; set; }

    [JsonProperty("hardware_version")]
    public byte HardwareVersion { get; set; }
}

public class SendHardwareLogsResponse
{
    [JsonProperty("is_sent")]
    public bool IsSent { get; set; }

    public bool NeedRefreshToken { get; set; } = false;

    [JsonProperty("errors")]
    public string Errors { get; set; } = "";
}

/// <summary>
/// A manual file the web API holds for a device
/// </summary>
public class AvailableDeviceManuals
{
    /// <summary>
    /// Resource identifier used to download the file
    /// </summary>
    [JsonProperty("key")]
    public string Key { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("language")]
    public string Language { get; set; }

    /// <summary>
    /// Publication date, ISO format
    /// </summary>
    [JsonProperty("date")]
    public string Date { get; set; }
}

public class AvailableDeviceManualsResponse
{
    [JsonProperty("resources")]
    public List<AvailableDeviceManuals>? Resources { get; set; }

    public bool NeedRefreshToken { get; set; } = false;

    [JsonProperty("errors")]
    public string Errors { get; set; } = "";
}

public class GetOneTimeTokenRequest
{
    public GetOneTimeTokenRequest(string action)
    {
        Action = action;
    }

    /// <summary>
    /// Page of myVALNEVIA to open
    /// </summary>
    [JsonProperty("action")]
    public string Action { get; set; }

    [JsonProperty("platform")]
    public string? Platform { get; set; }

    [JsonProperty("platform_version")]
    public string? PlatformVersion { get; set; }

    [JsonProperty("software")]
    public string? Software { get; set; }

    [JsonProperty("software_version")]
    public string? SoftwareVersion { get; set; }
}

public class GetOneTimeTokenResponse
{
    /// <summary>
    /// Address of the page with the one-time token
    /// </summary>
    [JsonProperty("url")]
    public string? Url { get; set; }

    public bool NeedRefreshToken { get; set; } = false;

    [JsonProperty("errors")]
    public string Errors { get; set; } = "";
}

public class CommunicateActiveUserResponse
{
    public bool NeedRefreshToken { get; set; } = false;

    [JsonProperty("errors")]
    public string Errors { get; set; } = "";
}
