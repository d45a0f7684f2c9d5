/*
 * Extends the base OAuth token with the FHIR server base URL and the patient id the token reply
 * may carry.
 */
using GaltaTia.Models.Authentication;

namespace LandaBex.Token
{
    public class SmartOauth2Token : OAuthToken
    {
        public string? FhirServerBaseUrl { get; set; }
        public string? SinglePatientId { get; set; }
    }
}
