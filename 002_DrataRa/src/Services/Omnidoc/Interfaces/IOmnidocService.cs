/*
 * Sends a patient's session to Omnidoc, checks whether a session is closed, and reads or stores
 * the session's URL.
 */
using BradeRio;
using IxvaNia.V5;
using System.Threading.Tasks;

namespace DrataRa.Services.Omnidoc.Interfaces;

public interface IOmnidocService
{
    Task<OmnidocCreateSessionResponse> SendSessionAsync(
        Patient patient,
        Session session);
    bool IsClosedSession(int sessionId);
    string GetSessionUrl(int sessionId);
    bool SetSessionUrl(int sessionId, string sessionUrl);
}
