/*
 * Base for a stored OAuth token with its refresh token, client id and expiry time.
 */
namespace GaltaTia.Models.Authentication
{
    public abstract class OAuthToken
    {
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        public string ClientId { get; set; }
        public DateTime TokenExpiration { get; set; }

        public bool IsExpired()
        {
            // Compared with local DateTime.Now, so a token whose expiry equals the current instant
            // is not yet expired.
            return TokenExpiration.CompareTo(DateTime.Now) < 0;
        }
    }
}
