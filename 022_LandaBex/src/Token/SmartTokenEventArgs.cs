/*
 * Event data carrying an obtained SMART token, which may be null.
 */
namespace LandaBex.Token
{

    public class SmartTokenEventArgs : EventArgs
    {
        public SmartOauth2Token? Oauth2Token { get; set; }
    }
}
