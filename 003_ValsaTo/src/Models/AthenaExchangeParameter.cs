/*
 * OAuth exchange parameters that choose the grant type from the exchange type and add the refresh
 * token to the form body only on refresh.
 */
using GaltaTia.Enums;
using GaltaTia.Models.Authentication;
using System.Collections.Specialized;

namespace ValsaTo.Models;

public class AthenaExchangeParameter : OAuthExchangeParameter {
    public AthenaExchangeParameter(OAuthTokenExchangeType exchangeType, string tokenUrl, string clientId, string refreshToken = null)
     : base(exchangeType, tokenUrl, clientId) {
        RefreshToken = refreshToken;
    }

    /// <summary>
    /// Any exchange type other than FIRST_AUTHORIZATION maps to refresh_token.
    /// </summary>
    protected override string GrantType => ExchangeType == OAuthTokenExchangeType.FIRST_AUTHORIZATION ? "client_credentials" : "refresh_token";
    public string RefreshToken { get; }

    public override NameValueCollection GetPostRequestBody() {
        var postRequestBody = base.GetPostRequestBody();
        // For a first authorization no refresh_token field is sent, even if RefreshToken is set.
        if (ExchangeType == OAuthTokenExchangeType.REFRESH_TOKEN) {
            postRequestBody.Add("refresh_token", RefreshToken);
        }
        return postRequestBody;
    }
}
