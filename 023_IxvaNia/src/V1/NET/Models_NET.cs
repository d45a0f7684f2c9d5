/*
 * Plain data classes for the version check, firmware and feedback calls with no JsonProperty
 * attributes, so Newtonsoft.Json matches JSON names against the property names themselves. They
 * reuse V1 class names in their own namespace.
 */
namespace IxvaNia.V1.NET;

public class VersionResponse
{
    public VersionResponse() { }

    /// <summary>
    /// Builds a response that carries only the error message; every other field keeps its default
    /// of null, false or 0.
    /// </summary>
    public VersionResponse(string error)
    {
        Error = error;
    }

    public string? LatestVersion { get; set; }
    public bool IsDownloadAvailable { get; set; }
    public bool IsCritical { get; set; }
    public long FileSize { get; set; }
    public string? Url { get; set; }
    public string? Error { get; set; }
}

public class FirmwareRequest
{
    public string? DevicePid_Hex { get; set; }
    public int? DeviceCodProt { get; set; }
}

public class FirmwareResponse
{
    public string FileName { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    public string DeviceName { get; set; } = string.Empty;
    public char Brand { get; set; }
    public char VersionSoftware { get; set; }
    public List<string> Localization { get; set; } = new();
}

/// <summary>
/// Response data with api version 1
/// </summary>
public class FeedbackResponse
{
    public bool Saved { get; set; }
    public string? Error { get; set; }
}
