using LandaBex.Web;
using LandaBex.Enums;
using GaltaTia.Models.Authentication;

namespace LandaBex.Token
{
    /// <summary>
    /// The SmartTokenManager is responsible for managing a token for SMART on FHIR operations
    /// </summary>
    public class SmartTokenManager : OAuthTokenManager<SmartOauth2Token>
    {
        public SmartTokenManager(string serverUrl, string? clientId = null, string? clientSecret = null, params SmartScope[] scopes) : base(serverUrl, clientId)
        {
            Authenticator = new SmartAuthenticator(serverUrl, clientId, clientSecret, scopes);
        }
    }
}
