/*
 * Token manager that installs an AthenaAuthenticator built from the same server URL and client
 * credentials.
 */
using ValsaTo.Models;
using GaltaTia.Models.Authentication;

namespace ValsaTo.Authentication;

public class AthenaTokenManager : OAuthTokenManager<AthenaOAuthToken> {
    public AthenaTokenManager(string serverUrl, string clientId, string clientSecret) : base(serverUrl, clientId, clientSecret) {
        Authenticator = new AthenaAuthenticator(clientId, clientSecret, serverUrl);
    }
}
