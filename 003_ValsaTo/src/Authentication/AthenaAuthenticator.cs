/*
 * Obtains and refreshes OAuth tokens for the Athena server through the base OAuthAuthenticator,
 * which sends the exchange parameters and passes the JSON response to GetExchangeResult.
 */
using ValsaTo.Models;
using GaltaTia.Enums;
using GaltaTia.Extensions;
using GaltaTia.Models;
using GaltaTia.Models.Authentication;
using System;
using System.Text.Json;
using System.Threading.Tasks;

namespace ValsaTo.Authentication;

internal class AthenaAuthenticator : OAuthAuthenticator<AthenaOAuthToken> {
    internal AthenaAuthenticator(string clientId, string clientSecret, string serverUrl) : base(clientId, clientSecret, serverUrl) {
    }

    #region OAuthAuthenticator Overrides

    /// <summary>
    /// Reports the endpoints as available without sending any request.
    /// </summary>
    public override Task<bool> CheckEndpoints() => Task.FromResult(true);

    public async override Task<InteroperabilityResult<AthenaOAuthToken>> GetAuthToken() {
        // A first authorization uses the client_credentials grant chosen in
        // AthenaExchangeParameter.
        var authenticationParameter = new AthenaExchangeParameter(OAuthTokenExchangeType.FIRST_AUTHORIZATION, ServerUrl, ClientId);
        return await GetToken(authenticationParameter);
    }

    public async override Task<InteroperabilityResult<AthenaOAuthToken>> RefreshToken(string refreshToken, string clientId) {
        var authenticationParameter = new AthenaExchangeParameter(OAuthTokenExchangeType.REFRESH_TOKEN, ServerUrl, ClientId, refreshToken);
        return await GetToken(authenticationParameter);
    }

    /// <summary>
    /// GetProperty throws if access_token is absent, while refresh_token and expires_in may be
    /// missing. If expires_in is missing, the expiration is the current local time, so the token
    /// counts as expired at once. For example, expires_in 3600 gives now plus one hour.
    /// </summary>
    protected override InteroperabilityResult<AthenaOAuthToken> GetExchangeResult(JsonElement responseJsonObject) {
        AthenaOAuthToken authenticationObject = new();

        JsonElement rawValue = responseJsonObject.GetProperty("access_token");
        authenticationObject.Token = rawValue.GetString();
        authenticationObject.RefreshToken = responseJsonObject.GetStringOrNull("refresh_token");
        var expirationSeconds = responseJsonObject.GetIntOrNull("expires_in");
        authenticationObject.TokenExpiration = DateTime.Now.AddSeconds(expirationSeconds ?? 0);
        authenticationObject.ClientId = ClientId;
        return new(authenticationObject);
    }

    #endregion OAuthAuthenticator Overrides
}
