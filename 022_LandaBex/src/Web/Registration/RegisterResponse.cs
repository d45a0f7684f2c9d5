/*
 * Client registration data used to build the authorize URL and token requests. It is filled either
 * by RegistrationService or from a preset client id in SmartAuthenticator.
 */
namespace LandaBex.Web.Registration
{
    internal class RegisterResponse
    {
        internal string ClientId { get; set; }

        internal string Scope { get; set; }

        internal DateTime ClientIssuedDate { get; set; }

        internal string RegistrationAccessToken { get; set; }

        internal string RegistrationClientUri { get; set; }

        internal string RedirectUri { get; set; }
    }
}
