/*
 * Declares the second-opinion client contract: checking availability, sending a session, and
 * reading the status of one request or of all requests. Each network call returns a named tuple
 * that pairs its result with a connection status. The three redirect methods return nothing.
 */
using SyviVia.Enums;
using System.Threading.Tasks;
using DrataRa.Services.Activation;

namespace DrataRa.Services.SecondOpinion;

public interface ISecondOpinionService
{
    Task<(AvailableLicensesResponse response, SecondOpinionConnectionStatus connectionStatus, System.DateTime? activationDate)> IsAvailable();
    Task<(SecondOpinionSendSessionResponse secondOpinionRequest, SecondOpinionConnectionStatus secondOpinionConnection, string requestId)> SendSessionById(int sessionId);
    Task<(SecondOpinionSessionStatus secondOpinionStatusResponse, SecondOpinionConnectionStatus secondOpinionConnection)> GetSessionStatusById(int requestId);
    /// <summary>
    /// Takes the time of the last request and returns an array of statuses together with the
    /// connection status.
    /// </summary>
    Task<(SecondOpinionSessionStatus[] secondOpinionStatusResponse, SecondOpinionConnectionStatus secondOpinionConnection)> GetAllSessionStatus(System.DateTime last_request);
    void RedirectToSecondOpinionWebApp();
    void RedirectToBuySecondOpinionInMyVALNEVIA();
    void RedirectToSecondOpinionInfo();
}
