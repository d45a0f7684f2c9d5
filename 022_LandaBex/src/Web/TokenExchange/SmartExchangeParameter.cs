/*
 * Builds the form body for the token endpoint, either for the first code exchange or for a
 * refresh, by adding SMART fields to the base parameter's body.
 */
using GaltaTia.Enums;
using GaltaTia.Models.Authentication;
using System.Collections.Specialized;

namespace LandaBex.Web.TokenExchange
{
    internal class SmartExchangeParameter : OAuthExchangeParameter
    {
        internal string RedirectUri { get; } = ValneviaSmartConstants.VALNEVIA_REDIRECT_URI;

        internal SmartExchangeParameter(OAuthTokenExchangeType exchangeType, string tokenUrl, string codeToExchange, string clientId)
            : base(exchangeType, tokenUrl, clientId)
        {
            CodeToExchange = codeToExchange;
        }

        /// <summary>
        /// FIRST_AUTHORIZATION selects authorization_code; any other exchange type selects
        /// refresh_token.
        /// </summary>
        protected override string GrantType => ExchangeType == OAuthTokenExchangeType.FIRST_AUTHORIZATION ? ValneviaSmartConstants.AUTHORIZATION_CODE_GRANT_TYPE : ValneviaSmartConstants.REFRESH_TOKEN_GRANT_TYPE;
        internal string CodeToExchange { get; }

        /// <summary>
        /// Appends the code or the refresh token under its own key to the base body. It then adds
        /// redirect_uri and client_id for both kinds of exchange, with redirect_uri set to the
        /// constant local redirect address.
        /// </summary>
        public override NameValueCollection GetPostRequestBody()
        {
            var postParameters = base.GetPostRequestBody();

            if (ExchangeType == OAuthTokenExchangeType.FIRST_AUTHORIZATION)
            {
                // code will be only used once, on a later request
                postParameters.Add("code", CodeToExchange);
            }
            else
            {
                // refresh token will be used until a certain date and time.
                postParameters.Add("refresh_token", CodeToExchange);
            }
            postParameters.Add("redirect_uri", RedirectUri);
            postParameters.Add("client_id", ClientId);
            return postParameters;
        }
    }
}
