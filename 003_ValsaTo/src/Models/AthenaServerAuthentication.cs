/*
 * Bearer token authentication that also replaces the Accept header with a wildcard on both legacy
 * and HttpClient requests.
 */
using GaltaTia.Extensions;
using GaltaTia.Models;
using GaltaTia.Models.Authentication;
using System.Net;

namespace ValsaTo.Models;

public class AthenaServerAuthentication : ServerAuthentication {
    public AthenaServerAuthentication(string bearerToken) : base(bearerToken) {
        AuthenticationMode = AuthenticationMode.BEARER_TOKEN_OR_SMART_ON_FHIR;
        Token = bearerToken;
    }

    public override void AddHeadersToRequest(HttpWebRequest rawRequest) {
        base.AddHeadersToRequest(rawRequest);
        rawRequest.Accept = "*/*"; // Per far funzionare la procedura
    }

    public override void AddHeadersToRequest(HttpRequestMessage rawRequest) {
        base.AddHeadersToRequest(rawRequest);
        // Clearing first ensures the wildcard is the only Accept value left after the base headers
        // are added.
        rawRequest.Headers.Accept.Clear();
        rawRequest.Headers.Accept.ParseAdd("*/*"); // same as above, for the FHIR client's HttpClient requests
    }
}
