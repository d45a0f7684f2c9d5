/*
 * Sends spirometry sessions to the ArtiQ web API for quality grading before and after, and for
 * interpretation. Each request is mapped from the session and tagged with an id built from a
 * stored GUID, the session id and the request type. Quality responses come back as a PDF plus JSON
 * with the PDF stripped out. The interpretation request reads that stored pre and post JSON for
 * its grades, so those calls come first. Transport exceptions are logged and returned as responses
 * whose Errors hold the exception message. Report PDFs live under the app-data "ArtiQReports"
 * folder, named by the same id.
 */
using System.IO;
using IxvaNia.Models.V5;
using SyviVia.Enums;
using BradeRio;
using ValneviaUtilities;
using DrataRa.Helper.Utilities;
using DrataRa.Interfaces;
using DrataRa.Properties;
using DrataRa.Services.ArtiQ01.Interfaces;
using DrataRa.Services.ArtiQ01.Responses;

namespace DrataRa.Services.ArtiQ01;

public class ArtiQ01Service : IArtiQ01Service
{
    public async Task<ArtiqInterpretationResponse> SendInterpretationRequestAsync(SessionSpiro session)
    {
        if (session == null)
            return new ArtiqInterpretationResponse(null, null, AppResources4.NoSessionSelectedForArtQExport);

        ArtiQ01InterpretationRequest request = MapperUtility.Map<ArtiQ01InterpretationRequest>(session);
        request.Data.Pid = GetArtiqPid(session.Id, ArtiQ01RequestType.Interpretation);

        // Grades come from the QCG JSON stored on the session. When deserialization yields null or
        // a grade is missing, "NA" is sent instead.
        ArtiQ01QCGResponse? preQcgResponse = HttpClientUtility.DeserializeResponse<ArtiQ01QCGResponse>(session.ArtiQPreQcgJson);
        request.Data.PreFvcGrade = preQcgResponse?.SessionResult?.FvcGrade ?? "NA";
        request.Data.PreFev1Grade = preQcgResponse?.SessionResult?.Fev1Grade ?? "NA";

        ArtiQ01QCGResponse? postQcgResponse = HttpClientUtility.DeserializeResponse<ArtiQ01QCGResponse>(session.ArtiQPostQcgJson);
        request.Data.PostFvcGrade = postQcgResponse?.SessionResult?.FvcGrade ?? "NA";
        request.Data.PostFev1Grade = postQcgResponse?.SessionResult?.Fev1Grade ?? "NA";
        
        ArtiQ01InterpretationResponse response = await SendInterpretationPostRequest(request);
        
        string? errors = null;
        // Error texts are joined with no separator, so ["a", "b"] gives "ab". The result stays
        // null when the list is empty.
        response.Errors.Data.ForEach(error => errors += error);
        
        return new ArtiqInterpretationResponse(response.Pdf, response.Report, errors);
    }
    
    public async Task<ArtiqQcgResponse?> SendQcgPreRequestAsync(SessionSpiro session)
    {
        if (session == null)
            return new ArtiqQcgResponse(null, null, AppResources4.NoSessionSelectedForArtQExport);
        
        ArtiQ01QCGPreRequest request = MapperUtility.Map<ArtiQ01QCGPreRequest>(session);
        request.Data.Metadata.SessionId = GetArtiqPid(session.Id, ArtiQ01RequestType.QualityPre);
        
        ArtiQ01QCGResponse response = await SendQualityPostRequest(request);   
        
        // The PDF is taken out and cleared before serialization, so the stored JSON carries only
        // grades and results. Swapping these steps would embed the PDF in the JSON.
        string? preQcgPdf = response.Pdf;
        response.Pdf = null;
        string? preQcgJson = HttpClientUtility.SerializeRequest(response);
        string? errors = null;
        response.Errors.Data.ForEach(error=> errors += error);        
        
        return new ArtiqQcgResponse(preQcgPdf, preQcgJson, errors);
    }

    public async Task<ArtiqQcgResponse?> SendQcgPostRequestAsync(SessionSpiro session)
    {
        if (session == null)
            return new ArtiqQcgResponse(null, null, AppResources4.NoSessionSelectedForArtQExport);   
        
        ArtiQ01QCGPostRequest request = MapperUtility.Map<ArtiQ01QCGPostRequest>(session);
        request.Data.Metadata.SessionId = GetArtiqPid(session.Id, ArtiQ01RequestType.QualityPost);

        ArtiQ01QCGResponse response = await SendQualityPostRequest(request);
        
        string? postQcgPdf = response.Pdf;
        response.Pdf = null;
        string? postQcgJson = HttpClientUtility.SerializeRequest(response);
        string? errors = null;
        response.Errors.Data.ForEach(error=> errors += error);
        
        return new ArtiqQcgResponse(postQcgPdf, postQcgJson, errors);
    }
    
    public void CreateArtiQFolderIfNotExist()
    {
        if (!Directory.Exists(GetArtiqFolderName()))
        {
            Directory.CreateDirectory(GetArtiqFolderName());
        }
    }

    /// <summary>
    /// For session 42, the path becomes "&lt;guid&gt;_42_&lt;type number&gt;.pdf" inside
    /// GetArtiqFolderName().
    /// </summary>
    public string GetArtiQFileNameByFileType(int sessionId, ArtiQ01RequestType artiqRequestType)
    {
        string fileName = GetArtiqPid(sessionId, artiqRequestType);

        return Path.Combine(GetArtiqFolderName(), $"{fileName}.pdf");
    }
    
    public string GetArtiqFolderName()
    {
        return Path.Combine(ValneviaFilePaths.ValneviaSpiroMainAppDataFolder, "ArtiQReports");
    }

    /// <summary>
    /// Any exception, including from resolving the service, is logged and turned into a response.
    /// The nested initializer adds the message to the Errors and Data objects the new response
    /// already holds; it does not create them.
    /// </summary>
    private async Task<ArtiQ01QCGResponse> SendQualityPostRequest(ArtiQ01QCGBaseRequest requestBody)
    {
        try
        {
            return await DrataRaDependencyInjector.Instance.Resolve<IDesertWebApiService>()
                .SendArtiqQualityRequestAsync(requestBody);
        }
        catch (Exception e)
        {
            SeltaVel.ValneviaLogger.WriteErrorLog(e);

            var response = new ArtiQ01QCGResponse
            {
                Errors = { Data = { e.Message } }
            };

            return response;
        }
    }
    
    /// <summary>
    /// A session counts as closed only when a PDF for the ClosedSession request type exists on
    /// disk.
    /// </summary>
    public bool IsClosedSession(int sessionId)
    {
        return File.Exists(GetArtiQFileNameByFileType(sessionId, ArtiQ01RequestType.ClosedSession));
    }
    
    private async Task<ArtiQ01InterpretationResponse> SendInterpretationPostRequest(ArtiQ01InterpretationRequest requestBody)
    {
        try
        {
            return await DrataRaDependencyInjector.Instance.Resolve<IDesertWebApiService>().
                SendArtiqInterpretationRequestAsync(requestBody);
        }
        catch (Exception e)
        {
            SeltaVel.ValneviaLogger.WriteErrorLog(e);

            var response = new ArtiQ01InterpretationResponse()
            {
                Errors = { Data = { e.Message } }
            };
            
            return response;
        }
    }
    
    /// <summary>
    /// The id joins the GUID stored under Artiq01Guid, the session id and the request type's
    /// numeric value with underscores. This gives each session and type its own id and file name.
    /// </summary>
    private string GetArtiqPid(int sessionId, ArtiQ01RequestType type)
    {
        string base64Str = GuidUtility.GetGUID(SettingKey.Artiq01Guid);
        
        return $"{base64Str}_{sessionId}_{(byte)type}";
    }
}
