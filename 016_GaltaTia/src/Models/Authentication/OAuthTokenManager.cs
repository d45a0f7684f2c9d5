using GaltaTia.Interfaces;

namespace GaltaTia.Models.Authentication;

/// <inheritdoc />
public abstract class OAuthTokenManager<T> : IOAuth2TokenManager<T> where T : OAuthToken
{
    /// <summary>
    /// Constructor for OAuthTokenManager
    /// </summary>
    /// <param name="serverUrl"></param>
    /// <param name="clientId"></param>
    /// <exception cref="ArgumentNullException"></exception>
    protected OAuthTokenManager(string serverUrl, string clientId)
    {
        ServerUrl = serverUrl ?? throw new ArgumentNullException(nameof(serverUrl));
        ClientId = clientId;
    }

    /// <summary>
    /// Constructor for OAuthTokenManager
    /// </summary>
    /// <param name="serverUrl"></param>
    /// <param name="clientId"></param>
    /// <param name="clientSecret"></param>
    protected OAuthTokenManager(string serverUrl, string clientId, string clientSecret)
        : this(serverUrl, clientId)
    {
        ClientSecret = clientSecret;
    }

    /// <summary>
    /// Token used to authenticate requests
    /// </summary>
    protected T? Token { get; set; }

    /// <summary>
    /// Url of the server to send requests to
    /// </summary>
    protected string ServerUrl { get; set; }

    /// <summary>
    /// Client id of the SMART on FHIR application doing the authentication
    /// </summary>
    protected string? ClientId { get; set; }

    /// <summary>
    /// Client secret of the SMART on FHIR application doing the authethentication
    /// </summary>
    protected string? ClientSecret { get; set; }

    /// <summary>
    /// Authenticator object used to authenticate with the endpoint
    /// </summary>
    protected OAuthAuthenticator<T> Authenticator { get; set; }

    /// <inheritdoc />
    public async Task<bool> IsEndpointValid()
    {
        return await Authenticator.CheckEndpoints();
    }

    /// <inheritdoc />
    public virtual async Task<InteroperabilityResult<T>> GetToken()
    {
        if (Token == null)
        {
            return await GenerateNewToken();
        }

        return Token.IsExpired() ? await RefreshToken() : new InteroperabilityResult<T>(Token);
    }

    /// <summary>
    /// Generates a new token to use to authenticate requests
    /// </summary>
    /// <returns>Task completion</returns>
    private async Task<InteroperabilityResult<T>> GenerateNewToken()
    {
        InteroperabilityResult<T> interOpResult = await Authenticator.GetAuthToken();
        if (interOpResult.Result != null)
        {
            Token = interOpResult.Result;
        }

        return interOpResult;
    }

    /// <summary>
    /// Refreshes the token used to authenticate requests
    /// </summary>
    /// <returns>Task completion</returns>
    private async Task<InteroperabilityResult<T>> RefreshToken()
    {
        InteroperabilityResult<T> interOpResult = await Authenticator.RefreshToken(Token!.RefreshToken, Token.ClientId);
        if (interOpResult.Result != null)
        {
            Token = interOpResult.Result;
        }

        return interOpResult;
    }
}
