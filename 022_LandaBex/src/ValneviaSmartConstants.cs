/*
 * Shared constants for the login flow: the local redirect URI used by registration, the login
 * listener and the token exchange, the scope strings, and the OAuth grant type names.
 */
namespace LandaBex
{
    internal class ValneviaSmartConstants
    {
        internal const string VALNEVIA_REDIRECT_URI = "http://localhost:7070/";
        internal const string DEFAULT_SCOPES = "user/*.* openid fhirUser online_access";
        internal const string PATIENT_READ_SEARCH_SCOPES = "user/*.* online_access";

        internal const string AUTHORIZATION_CODE_GRANT_TYPE = "authorization_code";
        internal const string REFRESH_TOKEN_GRANT_TYPE = "refresh_token";
    }
}
