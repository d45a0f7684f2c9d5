/*
 * Error report built from an exception plus user and program identifiers, together with the flag
 * the web API sends back.
 */
using Newtonsoft.Json;

namespace IxvaNia.V1;

/// <summary>
/// Error trace sent to the web API
/// </summary>
public class ApplicationErrorRequest
{
    public ApplicationErrorRequest() { }

    public ApplicationErrorRequest(Exception exception, string email, string programId)
    {
        Email = email;
        ProgramId = programId;
        Message = exception.Message;
        ExceptionType = exception.GetType().FullName;
        // Exception.ToString includes the type, message, stack trace and inner exceptions, so this
        // field holds more than the stack trace alone.
        StackTrace = exception.ToString();
        // Local time at construction, not UTC and not the time the report is sent.
        DateAndTime = DateTime.Now;
    }

    [JsonProperty("email")]
    public string? Email { get; set; }

    [JsonProperty("program_id")]
    public string? ProgramId { get; set; }

    [JsonProperty("message")]
    public string? Message { get; set; }

    [JsonProperty("exception_type")]
    public string? ExceptionType { get; set; }

    [JsonProperty("stack_trace")]
    public string? StackTrace { get; set; }

    [JsonProperty("date_and_time")]
    public DateTime DateAndTime { get; set; }
}

public class ApplicationErrorResponse
{
    [JsonProperty("saved")]
    public bool Saved { get; set; }
}
