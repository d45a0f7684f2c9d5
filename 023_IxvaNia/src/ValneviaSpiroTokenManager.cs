/*
 * Wires a token manager to a client-credentials authenticator built from the same server URL and
 * client credentials plus the given scope.
 */
using GaltaTia.Models.Authentication;
using IxvaNia.V1;

namespace IxvaNia;

public class ValneviaSpiroTokenManager : OAuthTokenManager<ValneviaSpiroOAuthToken>
{
    public ValneviaSpiroTokenManager(string serverUrl, string clientId, string clientSecret, string scope) : base(serverUrl,
        clientId,
        clientSecret)
    {
        Authenticator = new ValneviaSpiroAuthenticator(clientId, clientSecret, serverUrl, scope);
    }
}
