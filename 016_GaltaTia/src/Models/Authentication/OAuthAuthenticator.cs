/*
 * Base for OAuth token clients. Subclasses supply the endpoint check, token fetch, refresh and
 * GetExchangeResult, while GetToken performs the shared POST to an exchange parameter's TokenUrl.
 * GetToken first sends the form fields as a raw string body, then retries them as form values,
 * parses the reply as JSON and passes the root element to GetExchangeResult. If both attempts
 * fail, it returns an Unauthorized result instead of throwing.
 */
using System.Net;
using System.Text;
using System.Text.Json;

namespace GaltaTia.Models.Authentication
{
    public abstract class OAuthAuthenticator<T> where T : OAuthToken
    {
        public string ClientId { get; }
        public string ClientSecret { get; }
        public string ServerUrl { get; }

        protected OAuthAuthenticator(string clientId, string clientSecret, string serverUrl)
        {
            ClientId = clientId;
            ClientSecret = clientSecret;
            // Only the server URL is required. ClientId and ClientSecret may be null, and a null
            // secret just means GetToken sends no Authorization header.
            ServerUrl = serverUrl ?? throw new ArgumentNullException(nameof(serverUrl));
        }

        public abstract Task<bool> CheckEndpoints();
        public abstract Task<InteroperabilityResult<T>> GetAuthToken();
        public abstract Task<InteroperabilityResult<T>> RefreshToken(string refreshToken, string clientId);
        protected abstract InteroperabilityResult<T> GetExchangeResult(JsonElement responseJson);

        protected virtual async Task<InteroperabilityResult<T>> GetToken(OAuthExchangeParameter exchangeParameter)
        {
            using var webClient = new WebClient();
            webClient.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");

            if (ClientSecret != null)
            {
                // The Basic credential pairs the exchange parameter's ClientId, not this
                // instance's, with ClientSecret, joined by a colon and Base64-encoded from UTF-8.
                var encodedCredentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(exchangeParameter.ClientId + ":" + ClientSecret));
                webClient.Headers.Add(HttpRequestHeader.Authorization, "Basic " + encodedCredentials);
            }

            string response;

            try
            {
                // The collection's ToString renders its pairs URL-encoded, as in grant_type=value.
                response = await webClient.UploadStringTaskAsync(exchangeParameter.TokenUrl, exchangeParameter.GetPostRequestBody().ToString());
            }
            catch (WebException)
            {
                try
                {
                    var postParams = exchangeParameter.GetPostRequestBody();
                    // UploadValuesTaskAsync encodes the same collection itself and returns bytes,
                    // decoded here as UTF-8.
                    var apiResponse = await webClient.UploadValuesTaskAsync(exchangeParameter.TokenUrl, "POST", postParams);
                    response = Encoding.UTF8.GetString(apiResponse);
                }
                catch (WebException e)
                {
                    // A second failure is reported as Unauthorized with the exception message,
                    // whatever status the server sent.
                    return new InteroperabilityResult<T>(HttpStatusCode.Unauthorized, e.Message);
                }
            }

            // A reply that is not JSON makes JsonDocument.Parse throw, and that exception is not
            // caught here.
            var responseJson = JsonDocument.Parse(response).RootElement;

            return GetExchangeResult(responseJson);
        }
    }
}
