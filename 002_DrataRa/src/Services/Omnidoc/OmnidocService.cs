/*
 * Builds an Omnidoc session request from a patient and a session, attaches the session's rendered
 * PDF as Base64, and sends it through the resolved web API service. A failed send is logged and
 * returned as an empty response instead of being thrown. The other methods keep a per-session URL
 * in the OmnidocSessions table, and each opens and disposes its own resolved database context. A
 * session counts as closed once a stored row carries a URL, so SetSessionUrl is the call that
 * makes IsClosedSession return true.
 */
using SyviVia;
using BradeRio;
using SeltaVel;
using IxvaNia.V5;
using DrataRa.Helper.Utilities;
using DrataRa.Interfaces;
using DrataRa.Services.Omnidoc.Interfaces;

namespace DrataRa.Services.Omnidoc
{
    public class OmnidocService : IOmnidocService
    {
        public async Task<OmnidocCreateSessionResponse> SendSessionAsync(Patient patient, Session session)
        {
            var body = new OmnidocCreateSessionRequest
            {
                Patient = new OmnidocPatient
                {
                    FirstName = patient.FirstName,
                    LastName = patient.LastName,
                    BirthDate = patient.DateOfBirth.ToString("yyyy-MM-dd"),
                    Gender = patient.Gender==GenderCode.Male ? "M" : "F"
                },
                Context = new OmnidocContext { EthnicGroup = patient.Ethnicity.ToString(), 
                                               Height = patient.Height,
                                               Weight = patient.Weight },
                PdfFilename = $"{patient.FirstName.ToUpper()}_{patient.LastName.ToUpper()}_{session.CreationDate.ToString("yyyy-MM-dd-HH-mm-ss")}.pdf"
            };

            // PDF generation runs before the try block, so an exception from rendering or
            // conversion reaches the caller rather than becoming an error response.
            var stream = await PrintUtility.GeneratePdfStream(session);
            body.Pdf = PrintUtility.ConvertPDFStreamToBase64(stream);

            try
            {
                return await DrataRaDependencyInjector.Instance
                    .Resolve<IDesertWebApiService>()
                    .SendOmnidocRequestAsync(body);
            }
            catch (Exception e)
            {
                ValneviaLogger.WriteErrorLog(e);
                var errResponse = new OmnidocCreateSessionResponse();
                // Because of the null-conditional, the exception message is recorded only when the
                // new response already has an Errors object.
                errResponse.Errors?.Data.Add(e.Message);
                return errResponse;
            }
        }
        public bool IsClosedSession(int sessionId)
        {
            using var dbContext = DrataRa.DrataRaDependencyInjector.Instance.Resolve<ValneviaDbContext>();
            // Checks every row for this session, not just the first, for a non-null Url.
            return dbContext.OmnidocSessions.Any(s => s.SessionId == sessionId && s.Url != null);
        }

        public string GetSessionUrl(int sessionId)
        {
            using var dbContext = DrataRa.DrataRaDependencyInjector.Instance.Resolve<ValneviaDbContext>();
            // Returns null both when no row exists and when the first matching row has no URL.
            return dbContext.OmnidocSessions.FirstOrDefault(s => s.SessionId == sessionId)?.Url;
        }

        public bool SetSessionUrl(int sessionId, string sessionUrl)
        {
            // Zero is rejected before any database access.
            if (sessionId == 0) return false;
            
            using var dbContext = DrataRa.DrataRaDependencyInjector.Instance.Resolve<ValneviaDbContext>();
            
            var omnidocSession = new OmnidocSession
            {
                SessionId = sessionId,
                Url = sessionUrl
            };
            
            // Each call inserts a new row rather than updating an existing one for the same
            // session, and the result is true when at least one row is written.
            dbContext.OmnidocSessions.Add(omnidocSession);
            return dbContext.SaveChanges() > 0;
        }
    }
}
