namespace IxvaNia;

/// <summary>
/// Outcome of an authentication against the web API
/// </summary>
public enum AuthenticationResult
{
    Success,
    Failed,
    Unreachable_Server
}

/// <summary>
/// Status of the start-up call
/// </summary>
public enum StartupResult
{
    Undefined,
    OK,
    Nok,
    NokButMayBeOfflineActivation
}

/// <summary>
/// Status of a platinum licence activation
/// </summary>
public enum PlatinumResult
{
    Unknown,
    PlatinumActivated,
    TooManyAtempts,
    NotMatchingMacAddress,
    PlatinumLicenceNotPresentInDb,
    PlatinumMaxNumberOfActivationsExceded,
    InternalError
}

/// <summary>
/// Result of a sign-in with credentials
/// </summary>
public enum LoginResult
{
    Bearer_Token,
    Invalid_Credentials,
    Server_Error
}
