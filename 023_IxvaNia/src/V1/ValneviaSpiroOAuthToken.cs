using GaltaTia.Models.Authentication;

namespace IxvaNia.V1;

/// <summary>
/// Client-credentials token of the version 1.x web API
/// </summary>
public class ValneviaSpiroOAuthToken : OAuthToken
{
}
