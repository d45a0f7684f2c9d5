/*
 * Implements the SMART on FHIR authorization-code flow on top of the shared OAuth authenticator
 * base. GetAuthToken chains endpoint discovery, client registration when no client id was
 * supplied, the interactive browser login and the code-for-token exchange. RefreshToken reuses
 * only discovery and the exchange. Discovered endpoints and registration data stay in properties,
 * so later calls skip those steps, and GetExchangeResult maps a token JSON reply into a
 * SmartOauth2Token.
 */
using GaltaTia.Extensions;
using GaltaTia.Models;
using GaltaTia.Models.Authentication;
using LandaBex.Enums;
using LandaBex.Models;
using LandaBex.Token;
using LandaBex.Web.Endpoints;
using LandaBex.Web.Login;
using LandaBex.Web.Registration;
using LandaBex.Web.TokenExchange;
using System.Net;
using System.Text.Json;

namespace LandaBex.Web
{
    internal class SmartAuthenticator : OAuthAuthenticator<SmartOauth2Token>
    {
        internal SmartAuthenticator(string serverUrl, string clientId, string clientSecret, params SmartScope[] scopes)
        : base(clientId, clientSecret, serverUrl)
        {
            // Caller scopes are joined with spaces; for example PATIENT_READ and OPEN_ID give
            // "user/Patient.read openid". With no scopes given, PATIENT_READ_SEARCH_SCOPES is
            // used.
            var prospectiveScopes = scopes.Length != 0 ? string.Join(" ", scopes.Select(s => s.ToScopeString())) : ValneviaSmartConstants.PATIENT_READ_SEARCH_SCOPES;

            // A known client id skips registration by presetting RegistrationResult with the local
            // redirect URI. Without one, RegistrationResult stays null until GetAuthToken
            // registers.
            if (clientId != null)
            {
                RegistrationResult = new RegisterResponse
                {
                    ClientId = clientId,
                    Scope = prospectiveScopes,
                    ClientIssuedDate = DateTime.Now,
                    RedirectUri = ValneviaSmartConstants.VALNEVIA_REDIRECT_URI
                };
            }
        }

        internal SmartFhirEndpoints SmartEndpoints { get; set; }
        internal RegisterResponse RegistrationResult { get; set; }

        /// <summary>
        /// Starts authentication procedure.
        /// WARNING: Test launch of logging in, needs interaction on computer!
        /// </summary>
        /// <returns>The token if success, an error result otherwise</returns>
        public override async Task<InteroperabilityResult<SmartOauth2Token>> GetAuthToken()
        {
            if (!await CheckEndpoints())
            {
                return new(HttpStatusCode.NotFound, "Given smart endpoint is unreachable");
            }

            // Registration
            if (RegistrationResult == null)
            {
                // Registration runs once and its result is kept, so a later GetAuthToken goes
                // straight to login. Exceptions thrown by Register propagate out of this method.
                RegistrationResult = await RegistrationService.Register(SmartEndpoints);
                if (RegistrationResult == null)
                {
                    return new(HttpStatusCode.Unauthorized, "Smart registration failed");
                }
            }

            // Login with test user
            var loginMgr = new LoginManager(this, SmartEndpoints, RegistrationResult);
            var startLoginResult = await loginMgr.StartLoginProcedure();
            // A set ErrorEnum marks a failed login; only its message is passed on, with an
            // Unauthorized status.
            if (startLoginResult.ErrorEnum != null)
            {
                var _ = startLoginResult.Error;
                return new(HttpStatusCode.Unauthorized, startLoginResult.Error);
            }

            // Token exchange
            var exchangeParameter = new SmartExchangeParameter(GaltaTia.Enums.OAuthTokenExchangeType.FIRST_AUTHORIZATION, SmartEndpoints.TokenUrl, startLoginResult.Code, RegistrationResult.ClientId);
            // The code is exchanged under the same client id that was sent in the authorize
            // request.
            return await GetToken(exchangeParameter);
        }

        public override async Task<InteroperabilityResult<SmartOauth2Token>> RefreshToken(string refreshToken, string clientId)
        {
            if (!await CheckEndpoints())
            {
                return new(HttpStatusCode.NotFound, "Given smart endpoint is unreachable");
            }

            // For a refresh, the refresh token travels in the code slot of the exchange parameter
            // and is sent as refresh_token.
            var exchangeParameter = new SmartExchangeParameter(GaltaTia.Enums.OAuthTokenExchangeType.REFRESH_TOKEN, SmartEndpoints.TokenUrl, refreshToken, clientId);
            return await GetToken(exchangeParameter);
        }

        /// <summary>
        /// access_token is required, and GetProperty throws if it is absent; refresh_token and
        /// patient may be missing. A missing expires_in gives an expiry of now, while expires_in
        /// 3600 gives local time plus one hour. The registered client id takes precedence over the
        /// constructor's.
        /// </summary>
        protected override InteroperabilityResult<SmartOauth2Token> GetExchangeResult(JsonElement responseJsonObject)
        {
            var smartOauthToken = new SmartOauth2Token()
            {
                FhirServerBaseUrl = SmartEndpoints.BaseUrl
            };

            var accessToken = responseJsonObject.GetProperty("access_token");
            smartOauthToken.Token = accessToken.GetString();
            smartOauthToken.RefreshToken = responseJsonObject.GetStringOrNull("refresh_token");

            smartOauthToken.TokenExpiration = DateTime.Now.AddSeconds(responseJsonObject.GetIntOrNull("expires_in") ?? 0);
            smartOauthToken.ClientId = RegistrationResult?.ClientId ?? ClientId;
            smartOauthToken.SinglePatientId = responseJsonObject.GetStringOrNull("patient");

            return new(smartOauthToken);
        }

        /// <summary>
        /// A null discovery result is not cached, so every call retries the metadata request until
        /// one succeeds.
        /// </summary>
        public override async Task<bool> CheckEndpoints()
        {
            if (SmartEndpoints == null)
            {
                SmartEndpoints = await new EndpointsService(ServerUrl).GetSmartEndpoints() ;
            }

            return SmartEndpoints != null;
        }
    }
}
