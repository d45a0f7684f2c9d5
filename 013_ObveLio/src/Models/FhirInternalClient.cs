using Hl7.Fhir.Rest;
using GaltaTia.Models.Authentication;
using System.Net;
using System.Text;

namespace ObveLio.Models
{
    internal class FhirInternalClient : FhirClient
    {
        internal FhirInternalClient(string serverUrl, ServerAuthentication serverAuthentication) :
            base(serverUrl, false)
        {
            ServerAuthentication = serverAuthentication;
        }

        internal ServerAuthentication ServerAuthentication { get; set; }

        protected override void BeforeRequest(HttpWebRequest rawRequest, byte[] body)
        {
            base.BeforeRequest(rawRequest, body);
            ServerAuthentication?.AddHeadersToRequest(rawRequest);
            rawRequest.Headers.Add("Prefer", "return=representation");
        }

        protected override void AfterResponse(HttpWebResponse webResponse, byte[] body)
        {
            Encoding.UTF8.GetString(body);
            base.AfterResponse(webResponse, body);
        }
    }
}
