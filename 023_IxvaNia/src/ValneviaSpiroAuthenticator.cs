/*
 * Obtains OAuth access tokens through the client-credentials flow. Each token request first
 * fetches the server's discovery document, which is cached after the first successful fetch. It
 * then posts the client id, secret and scope to the document's token endpoint and turns the JSON
 * reply into a token with an expiry time. CheckEndpoints uses the same discovery step to report
 * whether the server answers.
 */
using System.Net.Http.Json;
using System.Text.Json;
using IdentityModel.Client;
using GaltaTia.Models;
using GaltaTia.Models.Authentication;
using IxvaNia.V1;

namespace IxvaNia;

internal class ValneviaSpiroAuthenticator : OAuthAuthenticator<ValneviaSpiroOAuthToken>
{
    private readonly HttpClient httpClient = new();
    private DiscoveryDocumentResponse? _discoveryDocument;

    internal ValneviaSpiroAuthenticator(string clientId, string clientSecret, string serverUrl, string scope) : base(
        clientId, clientSecret, serverUrl)
    {
        Scope = scope;
    }

    private string Scope { get; }

    private async Task<DiscoveryDocumentResponse?> GetDiscoveryDocument()
    {
        // Only a successful discovery response is cached. An error returns null and leaves the
        // cache empty, so the next call tries the server again.
        if (_discoveryDocument is null)
        {
            var discovery = await httpClient.GetDiscoveryDocumentAsync(ServerUrl);

            if (discovery is { IsError: true })
            {
                return null;
            }

            _discoveryDocument = discovery;
        }

        return _discoveryDocument;
    }


    public override async Task<InteroperabilityResult<ValneviaSpiroOAuthToken>> GetAuthToken()
    {
        var documentResponse = await GetDiscoveryDocument();

        // A failing discovery endpoint maps to NotFound, while credentials rejected by the token
        // endpoint below map to Unauthorized.
        if (documentResponse is null)
        {
            return new InteroperabilityResult<ValneviaSpiroOAuthToken>(System.Net.HttpStatusCode.NotFound,
                AuthenticationResult.Unreachable_Server.ToLocalizedString());
        }

        var tokenResponse = await httpClient.RequestClientCredentialsTokenAsync(new ClientCredentialsTokenRequest
        {
            Address = documentResponse.TokenEndpoint,
            ClientId = ClientId,
            ClientSecret = ClientSecret,
            Scope = Scope
        });

        if (tokenResponse.IsError)
        {
            return new InteroperabilityResult<ValneviaSpiroOAuthToken>(System.Net.HttpStatusCode.Unauthorized,
                AuthenticationResult.Failed.ToString());
        }

        return GetExchangeResult(tokenResponse.Json.Value);
    }

    public override Task<InteroperabilityResult<ValneviaSpiroOAuthToken>> RefreshToken(string refreshToken,
        string clientId)
    {
        // The client-credentials grant works without a refresh token, so a refresh runs the full
        // token request again through discovery and the token endpoint.
        return GetAuthToken();
    }

    protected override InteroperabilityResult<ValneviaSpiroOAuthToken> GetExchangeResult(
        JsonElement responseJsonObject)
    {
        var expireIn = default(int?);

        // A missing expires_in leaves expireIn null, which gives an expiry equal to the current
        // time. For example, an expires_in of 3600 yields now plus one hour.
        if (responseJsonObject.TryGetProperty("expires_in", out var value))
        {
            expireIn = value.GetInt32();
        }

        // The reply must contain access_token, since GetProperty throws when the property is
        // absent.
        return new InteroperabilityResult<ValneviaSpiroOAuthToken>(new ValneviaSpiroOAuthToken
        {
            Token = responseJsonObject.GetProperty("access_token").GetString()!,
            TokenExpiration = DateTime.Now.AddSeconds(expireIn.GetValueOrDefault())
        });
    }

    public override async Task<bool> CheckEndpoints()
    {
        var discoveryDocument = await GetDiscoveryDocument();
        return discoveryDocument is not null;
    }
}
