/*
 * Base for the fields of an OAuth token request. It holds the token endpoint and client id and
 * builds the form collection, starting with grant_type, that OAuthAuthenticator.GetToken posts.
 */
using System.Collections.Specialized;
using System.Web;
using GaltaTia.Enums;

namespace GaltaTia.Models.Authentication
{
    public abstract class OAuthExchangeParameter
    {
        protected OAuthExchangeParameter(OAuthTokenExchangeType exchangeType, string tokenUrl, string clientId)
        {
            TokenUrl = tokenUrl;
            ExchangeType = exchangeType;
            ClientId = clientId;
        }

        protected OAuthTokenExchangeType ExchangeType { get; }
        protected abstract string GrantType { get; }
        public string TokenUrl { get; }
        public string ClientId { get; }
        
        public string GetPostRequestUrl()
        {
            // Puts the same fields into a URL query, and the builder replaces any query already
            // present in TokenUrl.
            UriBuilder uri = new(TokenUrl)
            {
                Query = GetPostRequestBody().ToString()
            };

            return uri.ToString();
        }

        /// <summary>
        /// Overrides can add fields to this collection; the base adds only grant_type.
        /// </summary>
        public virtual NameValueCollection GetPostRequestBody()
        {
            var postRequestBody = HttpUtility.ParseQueryString(string.Empty);

            postRequestBody.Add("grant_type", GrantType);

            return postRequestBody;
        }
    }
}
