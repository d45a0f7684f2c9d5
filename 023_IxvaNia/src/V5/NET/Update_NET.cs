/*
 * The request carries an email address. The response reports whether an update is required, along
 * with its version, URL and any error.
 */
namespace IxvaNia.V5.NET;

public class UpdateRequest
{
    public UpdateRequest(string emailAddress)
    {
        EmailAddress = emailAddress;
    }

    public string EmailAddress { get; set; }
}

public class UpdateResponse
{
    public bool Required { get; set; } = false;
    public string Version { get; set; } = "";
    public string Url { get; set; } = "";
    /// <summary>
    /// Empty unless the caller sets it.
    /// </summary>
    public string Error { get; set; } = "";
}
