/*
 * Declares the ArtiQ01 client: sending interpretation and pre or post QCG requests for a
 * spirometry session, and preparing its folder. It also builds per-session file names by request
 * type and checks whether a session is closed.
 */
using SyviVia.Enums;
using BradeRio;
using System.Threading.Tasks;
using DrataRa.Services.ArtiQ01.Responses;

namespace DrataRa.Services.ArtiQ01.Interfaces
{
    public interface IArtiQ01Service
    {
        Task<ArtiqInterpretationResponse> SendInterpretationRequestAsync(SessionSpiro session);
        Task<ArtiqQcgResponse> SendQcgPreRequestAsync(SessionSpiro session);
        Task<ArtiqQcgResponse> SendQcgPostRequestAsync(SessionSpiro session);
        void CreateArtiQFolderIfNotExist();
        string GetArtiqFolderName();
        string GetArtiQFileNameByFileType(int sessionId, ArtiQ01RequestType artiqRequestType);
        bool IsClosedSession(int sessionId);
    }
}
