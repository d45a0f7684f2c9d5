/*
 * Tells whether an OAuth token request is the first authorization or a refresh.
 */
namespace GaltaTia.Enums
{
    public enum OAuthTokenExchangeType
    {
        FIRST_AUTHORIZATION,
        REFRESH_TOKEN
    }
}
