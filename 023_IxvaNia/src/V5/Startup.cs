using Newtonsoft.Json;

namespace IxvaNia.V5;

public class Platform
{
    public Platform() : this(Environment.OSVersion.ToString(), Environment.Is64BitOperatingSystem? "x64" : "x86") { }

    public Platform(string os, string arch)
    {
        Os = os;
        Arch = arch;
    }

    /// <summary>
    /// One of <c>Environment.OSVersion</c> values
    /// </summary>
    [JsonProperty("os")]
    public string Os { set; get; }

    /// <summary>
    /// CPU architecture e.g. <c>x86</c> <c>x64</c> <c>ARM</c> etc...
    /// </summary>
    [JsonProperty("arch")]
    public string Arch { set; get; }
}

public class StartupRequest
{
    public StartupRequest(string programID, string activationCode, Platform platform)
    {
        ProgramID = programID ?? throw new ArgumentNullException(nameof(programID));
        ActivationCode = activationCode ?? throw new ArgumentNullException(nameof(activationCode));
        Platform = platform ?? throw new ArgumentNullException(nameof(platform));
    }

    /// <summary>
    /// Unique identifier associated to the program from the StartLimitLateral c++ library
    /// </summary>
    [JsonProperty("program_id")]
    public string ProgramID { set; get; }

    /// <summary>
    /// Activation code, usually the EMail address if is the first time this program is activated is used to send a
    /// notification email
    /// </summary>
    [JsonProperty("activation_code")]
    public string ActivationCode { set; get; }

    /// <summary>
    /// The operating system and CPU architecture
    /// </summary>
    [JsonProperty("platform")]
    public Platform Platform { set; get; }

}

public class StartupResponse
{
    /// <summary>
    /// Error message in case of error if empty means the call was successful
    /// </summary>
    [JsonProperty("errors")]
    public string Errors { set; get; } = string.Empty;

    /// <summary>
    /// List of features of the actual running program
    /// </summary>
    [JsonProperty("features")]
    public List<string> Features { set; get; } = new();

    /// <summary>
    /// List of features available in the latest version of the client
    /// </summary>
    [JsonProperty("available_features")]
    public List<string> AvailableFeatures { set; get; } = new();

    public StartupResponse() { }
    public static StartupResponse WithError(string error)
    {
        return new StartupResponse { ErrorMessage = error };
    }
    public StartupResponse(StartupResult startupResult, string activationCode, DateTime? expiresAt, UpdateResponse? update,
                         string promotionalMessage, string message)
    {
        StartupResult = startupResult;
        ActivationCode = activationCode;
        ExpiresAt = expiresAt;
        Update = update;
        PromotionalMessage = promotionalMessage;
        Message = message;
    }

    public StartupResponse(StartupResult startupResult)
    {
        StartupResult = startupResult;
        ActivationCode = null;
        ExpiresAt = null;
        Update = null;
        PromotionalMessage = null;
        Message = null;
    }

    /// <summary>
    /// One of the avaible startup results
    /// </summary>
    [JsonProperty("status")]
    public StartupResult StartupResult { set; get; } = StartupResult.Undefined;

    /// <summary>
    /// Authentication code used to identify the user, usually is the contact email
    /// </summary>
    [JsonProperty("activation_code")]
    public string? ActivationCode { set; get; }

    /// <summary>
    /// Universal Time expiration of the license, null if is professional or a professional license
    /// </summary>
    [JsonProperty("expires_at")]
    public DateTime? ExpiresAt { set; get; }

    /// <summary>
    /// Update object containing the informations of the eventualy updated asset
    /// </summary>
    [JsonProperty("update")]
    public UpdateResponse? Update { set; get; }

    /// <summary>
    /// Server provided advertising message ( Not used in the controversion registry scenario)
    /// </summary>
    [JsonProperty("promotional_message")]
    public string? PromotionalMessage { set; get; }

    /// <summary>
    /// Server provided textual info ( Not used in the controversion registry scenario)
    /// </summary>
    [JsonProperty("message")]
    public string? Message { set; get; }

    /// <summary>
    /// Server provided feedback survey enums
    /// </summary>
    [JsonProperty("notifications")]
    public List<NotificationsResponse>? Notifications { get; set; }

    /// <summary>
    /// Network error message during HTTP call
    /// </summary>
    public string? ErrorMessage { set; get; } = null;

    /// <summary>
    /// Stores if the client need to be log in again
    /// </summary>
    public bool NeedRefreshToken { set; get; } = false;

}

public class UpdateResponse
{
    /// <summary>
    /// True if the updated asset is mandatory for continuing using the program
    /// </summary>
    [JsonProperty("required")]
    public bool Required { set; get; }

    /// <summary>
    /// Increased by one for every new DB version, it is two letters which identify country languega and the <c>-</c> characted
    /// eg. <c>IT-2</c>,<c>EN-2</c>
    /// </summary>
    [JsonProperty("version")]
    public string Version { set; get; }

    /// <summary>
    /// Server url used to store the program and database update file, has associated expiration time
    /// </summary>
    [JsonProperty("url")]
    public string Url { set; get; }

    /// <summary>
    /// requested file size in bytes
    /// </summary>
    [JsonProperty("file_size")]
    public int FileSize { set; get; }
}

public class NotificationsResponse
{
    /// <summary>
    /// Type of survey in the notification
    /// </summary>
    [JsonProperty("type")]
    public string Type { set; get; }

    /// <summary>
    /// ID of the object within the notification
    /// </summary>
    [JsonProperty("object")]
    public int Object { set; get; }

    /// <summary>
    /// List of key,value couple, where key is the name of the argument, value can be anything
    /// </summary>
    [JsonProperty("args")]
    public Dictionary<string, string> Args { set; get; }
}
