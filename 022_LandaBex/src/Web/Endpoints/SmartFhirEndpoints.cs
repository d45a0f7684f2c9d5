/*
 * Holds the discovered endpoint URLs. Authorize and token are set on every instance
 * EndpointsService returns.
 */
namespace LandaBex.Web.Endpoints
{
    internal class SmartFhirEndpoints
    {
        internal string BaseUrl { get; set; }
        internal string AuthorizeUrl { get; set; }
        internal string TokenUrl { get; set; }
        internal string RegisterUrl { get; set; }
        internal string LaunchRegistrationUrl { get; set; }
    }
}
