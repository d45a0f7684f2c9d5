using GaltaTia.Extensions;
using GaltaTia.Models;
using GaltaTia.Models.Authentication;
using System.Net;

namespace ValsaTo.Models;

public class AthenaServerAuthentication : ServerAuthentication {
    public AthenaServerAuthentication(string bearerToken) : base(bearerToken) {
        AuthenticationMode = AuthenticationMode.AccessToken;
        Token = bearerToken;
    }

    public override void AddHeadersToRequest(HttpWebRequest rawRequest) {
        base.AddHeadersToRequest(rawRequest);
        rawRequest.Accept = "*/*"; // Per far funzionare la procedura
    }
}
