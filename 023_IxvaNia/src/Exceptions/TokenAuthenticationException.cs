namespace IxvaNia.Exceptions;

/// <summary>
/// Raised when no token could be obtained for a web API call
/// </summary>
public class TokenAuthenticationException : Exception
{
    public TokenAuthenticationException(string errorMessage) : base(errorMessage)
    {
        ErrorMessage = errorMessage;
    }

    public string ErrorMessage { get; }
}
