using Newtonsoft.Json;

namespace IxvaNia.V1;

public class FirmwareRequest
{
    /// <summary>
    /// Device PID in hexadecimal
    /// </summary>
    [JsonProperty("device_pid")]
    public string? DevicePid_Hex { get; set; }

    /// <summary>
    /// Device PID as integer, null when the device is in boot
    /// </summary>
    [JsonProperty("device_cod_prot")]
    public int? DeviceCodProt { get; set; }

    [JsonProperty("device_type")]
    public string? DeviceType { get; set; }

    [JsonProperty("serial_number")]
    public string? SerialNumber { get; set; }
}

public class FirmwareResponse
{
    [JsonProperty("file_name")]
    public string FileName { get; set; } = string.Empty;

    [JsonProperty("version")]
    public string Version { get; set; } = string.Empty;

    [JsonProperty("device_name")]
    public string DeviceName { get; set; } = string.Empty;

    [JsonProperty("brand")]
    public char Brand { get; set; }

    [JsonProperty("version_software")]
    public char VersionSoftware { get; set; }

    [JsonProperty("localization")]
    public List<string> Localization { get; set; } = new();

    /// <summary>
    /// Stores if the client need to be log in again
    /// </summary>
    public bool NeedRefreshToken { set; get; } = false;
}

/// <summary>
/// Devices whose user manual can be downloaded
/// </summary>
public enum DeviceTypeManual
{
    Spirolab = 1,
    Spirodoc = 2,
    Smartone = 3,
    Spirobank = 4
}
