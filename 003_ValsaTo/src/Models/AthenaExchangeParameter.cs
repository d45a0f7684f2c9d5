using GaltaTia.Enums;
using GaltaTia.Models.Authentication;

namespace ValsaTo.Models;

public class AthenaExchangeParameter : OAuthExchangeParameter {
    public AthenaExchangeParameter(OAuthTokenExchangeType exchangeType, string tokenUrl, string clientId)
     : base(exchangeType, tokenUrl, clientId) {
    }

    protected override string GrantType => ExchangeType == OAuthTokenExchangeType.FIRST_AUTHORIZATION ? "client_credentials" : "refresh_token";
}
