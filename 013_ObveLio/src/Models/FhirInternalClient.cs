/*
 * A FHIR client that skips the server version check and routes every HTTP call through a handler.
 * The handler adds authentication headers and a Prefer header before sending.
 */
using Hl7.Fhir.Rest;
using GaltaTia.Models.Authentication;
using System.Net.Http;
using System.Text;

namespace ObveLio.Models
{
    internal class FhirInternalClient : FhirClient
    {
        internal FhirInternalClient(string serverUrl, ServerAuthentication serverAuthentication) :
            this(serverUrl, serverAuthentication, new RequestHandler())
        {
        }

        // the FHIR SDK 6 client sends through HttpClient: a message handler calls BeforeRequest and AfterResponse
        private FhirInternalClient(string serverUrl, ServerAuthentication serverAuthentication, RequestHandler requestHandler) :
            base(serverUrl, new FhirClientSettings { VerifyFhirVersion = false }, requestHandler)
        {
            ServerAuthentication = serverAuthentication;
            // The handler needs this back-reference before the first request, since its SendAsync
            // calls into the client.
            requestHandler.Client = this;
        }

        internal ServerAuthentication ServerAuthentication { get; set; }

        protected virtual void BeforeRequest(HttpRequestMessage rawRequest)
        {
            ServerAuthentication?.AddHeadersToRequest(rawRequest);
            // return=representation asks the server to send the created or updated resource back,
            // which the result mapping in BundleUtility reads from response entries.
            rawRequest.Headers.Add("Prefer", "return=representation");
        }

        /// <summary>
        /// Awaited after every response before it is handed back to the FHIR client; a subclass can
        /// override it.
        /// </summary>
        protected virtual async Task AfterResponse(HttpResponseMessage webResponse)
        {
            Encoding.UTF8.GetString(await webResponse.Content.ReadAsByteArrayAsync());
        }

        private class RequestHandler : DelegatingHandler
        {
            internal RequestHandler() : base(new HttpClientHandler())
            {
            }

            internal FhirInternalClient Client { get; set; }

            /// <summary>
            /// The order is: client headers, then the inner HttpClientHandler send, then the
            /// response hook.
            /// </summary>
            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Client.BeforeRequest(request);
                var response = await base.SendAsync(request, cancellationToken);
                await Client.AfterResponse(response);
                return response;
            }
        }
    }
}
