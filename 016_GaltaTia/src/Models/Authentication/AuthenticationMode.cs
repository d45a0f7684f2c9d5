/*
 * Selects how requests authenticate: with no credentials, with basic credentials, or with a bearer
 * token.
 */
namespace GaltaTia.Models.Authentication
{
    public enum AuthenticationMode
    {
        NONE,
        BASIC_USERNAME_PASSWORD,
        BEARER_TOKEN_OR_SMART_ON_FHIR
    }
}
