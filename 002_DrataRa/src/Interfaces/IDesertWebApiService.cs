/*
 * Async contract for the remote web API: availability check, license activation with email,
 * program, code and language, ArtiQ01 quality and interpretation requests, Omnidoc session
 * creation, and refresh token deletion.
 */
using IxvaNia.Models.V5;
using IxvaNia.V1;
using IxvaNia.V5;

namespace DrataRa.Interfaces;

public interface IDesertWebApiService
{
    Task<bool> CheckValneviaSpiroWebApiAvailability();
    
    Task<ActivationResponse> RequestLicenseActivation(string userEmail, string programIdAct, string licenseCode, string lang);

    Task<ArtiQ01QCGResponse> SendArtiqQualityRequestAsync(ArtiQ01QCGBaseRequest request);
    
    Task<ArtiQ01InterpretationResponse> SendArtiqInterpretationRequestAsync(ArtiQ01InterpretationRequest request);
    
    Task<OmnidocCreateSessionResponse> SendOmnidocRequestAsync(OmnidocCreateSessionRequest request);
    
    /// <summary>
    /// The token argument is optional and defaults to null.
    /// </summary>
    Task<bool> DeleteRefreshToken(string refreshToken = null);
}
