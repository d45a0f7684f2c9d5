using Newtonsoft.Json;

namespace IxvaNia.V1;

/// <summary>
/// Program the version check is asked for
/// </summary>
public enum ValneviaSpiroClientApplication
{
    ValneviaSpiro = 1,
    ValneviaSpiroPro = 2
}

public class VersionResponse
{
    public VersionResponse() { }

    public VersionResponse(string error)
    {
        Error = error;
    }

    public VersionResponse(string latestVersion, bool isDownloadAvailable, bool isCritical, long fileSize, string url)
    {
        LatestVersion = latestVersion;
        IsDownloadAvailable = isDownloadAvailable;
        IsCritical = isCritical;
        FileSize = fileSize;
        Url = url;
    }

    [JsonProperty("latest_version")]
    public string? LatestVersion { get; set; }

    [JsonProperty("is_download_available")]
    public bool IsDownloadAvailable { get; set; }

    /// <summary>
    /// True if the update is required for continuing using the program
    /// </summary>
    [JsonProperty("is_critical")]
    public bool IsCritical { get; set; }

    /// <summary>
    /// Setup file size in bytes
    /// </summary>
    [JsonProperty("file_size")]
    public long FileSize { get; set; }

    [JsonProperty("url")]
    public string? Url { get; set; }

    /// <summary>
    /// Error message or null if the call was successful
    /// </summary>
    [JsonProperty("error")]
    public string? Error { get; set; }
}

public class ValneviaSpiroProVersionRequest
{
    public ValneviaSpiroProVersionRequest(string version, string userEmail)
    {
        Version = version;
        UserEmail = userEmail;
    }

    public string Version { get; set; }

    public string UserEmail { get; set; }
}

public class ValneviaSpiroProVersionResponse
{
    public ValneviaSpiroProVersionResponse() { }

    public ValneviaSpiroProVersionResponse(byte[] file)
    {
        File = file;
    }

    /// <summary>
    /// Downloaded setup, null when the download failed
    /// </summary>
    public byte[]? File { get; }

    public bool IsDownloaded => File != null;
}
