/*
 * Performs dynamic client registration against the server's registration endpoint. It posts a JSON
 * description of a public client and reads the issued client id, scope and redirect URI from the
 * reply. Register is the entry point; the other two methods build the request body and send it.
 */
using GaltaTia.Extensions;
using LandaBex.Web.Endpoints;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Text;

namespace LandaBex.Web.Registration
{
    internal class RegistrationService
    {
        /// <summary>
        /// Throws ArgumentException when discovery found no registration URL. Only the first
        /// redirect URI in the reply is kept, and ClientIssuedDate is the local time of receipt.
        /// </summary>
        internal static async Task<RegisterResponse> Register(SmartFhirEndpoints endpoints)
        {
            string registrationUrl = endpoints.RegisterUrl;
            if (registrationUrl == null)
            {
                throw new ArgumentException("Registration URL not found!");
            }

            var registrationObject = CreateRegistrationJsonObject();

            var jsonString = await GetRegisterResponse(registrationUrl, registrationObject);
            var jsonObject = JsonConvert.DeserializeObject(jsonString) as JObject;

            return new RegisterResponse()
            {
                ClientId = jsonObject.GetString("client_id"),
                Scope = jsonObject.GetString("scope"),
                ClientIssuedDate = DateTime.Now,
                RegistrationAccessToken = jsonObject.GetString("registration_access_token"),
                RegistrationClientUri = jsonObject.GetString("registration_client_uri"),
                RedirectUri = jsonObject.GetJsonArray("redirect_uris")[0].Value<string>()
            };
        }

        /// <summary>
        /// The body requests the code response type and both grant types so that tokens can later
        /// be refreshed. Its single redirect URI is the same local address the login listener and
        /// the token exchange use.
        /// </summary>
        private static JObject CreateRegistrationJsonObject()
        {
            var registrationObject = new JObject();

            var redirectUris = new JArray();
            redirectUris.Add(ValneviaSmartConstants.VALNEVIA_REDIRECT_URI);
            registrationObject.Add("redirect_uris", redirectUris);

            registrationObject.Add("token_endpoint_auth_method", "none");     // Public client

            var grantTypes = new JArray();
            grantTypes.Add(ValneviaSmartConstants.AUTHORIZATION_CODE_GRANT_TYPE);
            grantTypes.Add(ValneviaSmartConstants.REFRESH_TOKEN_GRANT_TYPE);
            registrationObject.Add("grant_types", grantTypes);

            // Request scopes
            registrationObject.Add("scope", ValneviaSmartConstants.DEFAULT_SCOPES);

            registrationObject.Add("client_name", "LandaBex Android (test)");

            var responseTypes = new JArray();
            responseTypes.Add("code");
            registrationObject.Add("response_types", responseTypes);
            return registrationObject;
        }

        private static async Task<string> GetRegisterResponse(string registrationUrl, JObject registrationObject)
        {
            using var wc = new System.Net.WebClient
            {
                Headers =
                {
                    { HttpRequestHeader.ContentType, "application/json" },
                    { HttpRequestHeader.AcceptCharset, "utf-8" }
                }
            };

            // Posts the JSON text as application/json and returns the raw reply; an HTTP error
            // status surfaces as a WebException from the upload.
            return await wc.UploadStringTaskAsync(registrationUrl, registrationObject.ToString());
        }
    }
}
