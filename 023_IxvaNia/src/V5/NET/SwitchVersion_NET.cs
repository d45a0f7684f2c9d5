namespace IxvaNia.V5.NET;

public class SwitchVersionRequest
{
    public string EmailAddress { get; set; } = "";
    public int Version { get; set; } = 2;

    public SwitchVersionRequest()
    {
    }
    public SwitchVersionRequest(string emailAddress)
    {
        EmailAddress = emailAddress;
    }
}

public class SwitchVersionResponse
{
    public SwitchVersionResponse()
    {
    }

    /// <summary>
    /// Stores if the client need to be log in again
    /// </summary>
    public bool NeedRefreshToken { set; get; } = false;

    /// <summary>
    /// Error message in case of error if empty means the call was successful
    /// </summary>
    public string Errors { set; get; } = "";
}
