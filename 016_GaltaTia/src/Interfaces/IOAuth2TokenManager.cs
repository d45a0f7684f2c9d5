/*
 * Abstracts OAuth2 endpoint checking and token retrieval for a token type derived from OAuthToken.
 */
using GaltaTia.Models;
using GaltaTia.Models.Authentication;
using System.Threading.Tasks;

namespace GaltaTia.Interfaces
{
    public interface IOAuth2TokenManager<T> where T: OAuthToken
    {
        Task<bool> IsEndpointValid();

        Task<InteroperabilityResult<T>> GetToken();
    }
}
