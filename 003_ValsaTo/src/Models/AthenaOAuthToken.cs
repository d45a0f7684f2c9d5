/*
 * Token type with no members of its own beyond OAuthToken.
 */
using GaltaTia.Models.Authentication;

namespace ValsaTo.Models;

public class AthenaOAuthToken : OAuthToken {
}
