/*
 * Runs the token manager and provider classes against a local FHIR server that FhirStandIn.Start
 * launches for each test and the using declaration disposes. The server requires bearer tokens and
 * knows one client id with its secret. By default it maps practice 195900 to departments 1 and 7.
 * Tests take a token from the server's token URL, then either check the manager's caching, refresh
 * and refusal, or hand the token to the provider. In the provider tests they seed records through
 * a FHIR client at the practice/department path and check what the provider discovers, reads or
 * writes.
 */
using System.Net;
using FhirServer;
using Hl7.Fhir.Model;
using Hl7.Fhir.Rest;
using ValsaTo;
using ValsaTo.Authentication;
using ValsaTo.Models;
using Xunit;

namespace DrataRa.Tests;

public class ValsaToTests
{
    /// <summary>
    /// Without withPractice the practice map stays empty, which the no-practice test relies on to
    /// make discovery find nothing.
    /// </summary>
    private static FhirStandInServer StartAthena(bool withPractice = true) => FhirStandIn.Start(o =>
    {
        o.RequireToken = true;
        o.Clients["athena-app"] = "s3cret";
        if (withPractice)
        {
            o.AthenaPractices["195900"] = new List<string> { "1", "7" };
        }
    });

    /// <summary>
    /// Fetches a client-credentials token with the registered id and secret and returns only its
    /// string.
    /// </summary>
    private static async Task<string> GetToken(FhirStandInServer server)
        => (await new AthenaTokenManager(server.TokenUrl, "athena-app", "s3cret").GetToken()).Result.Token;

    [Fact]
    public async System.Threading.Tasks.Task TokenManager_GetsClientCredentialsTokenAndKeepsItUntilExpiry()
    {
        using var server = StartAthena();
        var manager = new AthenaTokenManager(server.TokenUrl, "athena-app", "s3cret");

        var first = await manager.GetToken();
        var second = await manager.GetToken();

        Assert.Equal(HttpStatusCode.OK, first.HttpStatus);
        Assert.False(string.IsNullOrEmpty(first.Result.Token));
        Assert.Equal("athena-app", first.Result.ClientId);
        // Expiry is expected about an hour out, between 3500 and 3600 seconds from now.
        Assert.InRange(first.Result.TokenExpiration, DateTime.Now.AddSeconds(3500), DateTime.Now.AddSeconds(3600));
        // The second GetToken returns the same token object, so a token still in date is not
        // requested again.
        Assert.Same(first.Result, second.Result);
    }

    // a manager holding an expired token that came with a refresh token
    private sealed class ExpiredAthenaTokenManager : AthenaTokenManager
    {
        /// <summary>
        /// Presets Token with an expiry one minute in the past, so the next GetToken has to renew
        /// it with the refresh token passed in.
        /// </summary>
        public ExpiredAthenaTokenManager(string serverUrl, string refreshToken) : base(serverUrl, "athena-app", "s3cret")
            => Token = new AthenaOAuthToken { Token = "old", RefreshToken = refreshToken, ClientId = "athena-app", TokenExpiration = DateTime.Now.AddMinutes(-1) };
    }

    [Fact]
    public async System.Threading.Tasks.Task TokenManager_RenewsExpiredTokenWithItsRefreshToken()
    {
        using var server = StartAthena();
        // Redirects are not followed, so the authorize response's Location header can be read for
        // the code instead of fetching the redirect target.
        using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        var redirect = Uri.EscapeDataString("http://127.0.0.1/back");
        var authorize = await http.GetAsync(server.BaseUrl + "auth/authorize?response_type=code&client_id=athena-app&redirect_uri=" + redirect);
        var code = System.Web.HttpUtility.ParseQueryString(authorize.Headers.Location!.Query)["code"];
        // The code exchange authenticates the client with a Basic header built from id:secret and
        // posts the form to the token URL; the refresh token is then read from the JSON reply.
        http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("athena-app:s3cret")));
        var exchange = await http.PostAsync(server.TokenUrl, new StringContent($"grant_type=authorization_code&code={code}&redirect_uri={redirect}",
            System.Text.Encoding.UTF8, "application/x-www-form-urlencoded"));
        var refreshToken = System.Text.Json.JsonDocument.Parse(await exchange.Content.ReadAsStringAsync()).RootElement.GetProperty("refresh_token").GetString();

        var renewed = await new ExpiredAthenaTokenManager(server.TokenUrl, refreshToken).GetToken();

        Assert.Equal(HttpStatusCode.OK, renewed.HttpStatus);
        // The renewed token must differ from the preset "old" one, showing the refresh actually
        // ran.
        Assert.NotEqual("old", renewed.Result.Token);
    }

    [Fact]
    public async System.Threading.Tasks.Task TokenManager_WrongSecretIsRefused()
    {
        using var server = StartAthena();

        var result = await new AthenaTokenManager(server.TokenUrl, "athena-app", "wrong").GetToken();

        // A refused secret gives a null result with status 401 rather than an exception.
        Assert.Null(result.Result);
        Assert.Equal(HttpStatusCode.Unauthorized, result.HttpStatus);
    }

    [Fact]
    public async System.Threading.Tasks.Task Provider_FindsPracticeAndDepartmentThenReadsPatient()
    {
        using var server = StartAthena();
        var token = await GetToken(server);
        var athenaBase = server.BaseUrl + "athena/";
        var fhir = FhirStandIn.Client(athenaBase + "195900/1/fhir/dstu2/", token);
        await fhir.UpdateAsync(FhirStandIn.Patient("a-195900.E-5", "Sara", "Verdi", "1968-11-03", AdministrativeGender.Female));
        // Built without department or practice, so GetPatient must discover them. The test expects
        // practice 195900, the first listed department "1", and a FHIR URL built from the base,
        // practice, department and fhir/dstu2/.
        var provider = new AthenaHealthProvider(athenaBase, new AthenaServerAuthentication(token));

        var result = await provider.GetPatient("a-195900.E-5");

        Assert.Equal("195900", provider.PracticeId);
        Assert.Equal("1", provider.DepartmentId);
        Assert.Equal(athenaBase + "195900/1/fhir/dstu2/", provider.FhirServerUrl);
        Assert.Equal(HttpStatusCode.OK, result.HttpStatus);
        Assert.Equal("Verdi", result.Result.LastName);
        // Athena ids keep only what follows the last dot
        Assert.Equal("E-5", result.Result.InteroperabilityId);
    }

    [Fact]
    public async System.Threading.Tasks.Task Provider_ReadsAnthropometricsSkippingObservationsWithoutValue()
    {
        using var server = StartAthena();
        var token = await GetToken(server);
        var athenaBase = server.BaseUrl + "athena/";
        var fhir = FhirStandIn.Client(athenaBase + "195900/1/fhir/dstu2/", token);
        // Two observations under 8302-2, the second with no value or unit, and one under 3141-9.
        // The test expects the valueless one to be skipped, leaving a single height of 181 and a
        // single weight of 82.
        await fhir.CreateAsync(FhirStandIn.Measure("E-6", "8302-2", 181, "cm", "2024-02-01T09:00:00+00:00"));
        await fhir.CreateAsync(FhirStandIn.Measure("E-6", "8302-2", null, null, "2024-02-02T09:00:00+00:00"));
        await fhir.CreateAsync(FhirStandIn.Measure("E-6", "3141-9", 82, "kg", "2024-02-01T09:00:00+00:00"));
        // Department "1" and practice "195900" are passed in, in that order, so no discovery is
        // needed.
        var provider = new AthenaHealthProvider(athenaBase, new AthenaServerAuthentication(token), "1", "195900");

        var heights = (await provider.GetPatientMeasuredHeight("E-6", null)).ToList();
        var weights = (await provider.GetPatientMeasuredWeight("E-6", null)).ToList();

        Assert.Equal(181, Assert.Single(heights).Result.MeasuredValue);
        Assert.Equal(82, Assert.Single(weights).Result.MeasuredValue);
    }

    [Fact]
    public async System.Threading.Tasks.Task Provider_WithoutPracticeReturnsNoHeight()
    {
        // With no practice mapped the height list is expected empty and PracticeId null, with no
        // exception.
        using var server = StartAthena(withPractice: false);
        var provider = new AthenaHealthProvider(server.BaseUrl + "athena/", new AthenaServerAuthentication(await GetToken(server)));

        var heights = await provider.GetPatientMeasuredHeight("E-6", null);

        Assert.Empty(heights);
        Assert.Null(provider.PracticeId);
    }

    [Fact]
    public async System.Threading.Tasks.Task Provider_SendsReportFileAsClinicalDocument()
    {
        using var server = StartAthena();
        var token = await GetToken(server);
        var athenaBase = server.BaseUrl + "athena/";
        var fhir = FhirStandIn.Client(athenaBase + "195900/1/fhir/dstu2/", token);
        await fhir.UpdateAsync(FhirStandIn.Patient("E-8", "Luca", "Neri", "2001-07-21", AdministrativeGender.Male));
        // The report is a temporary file with fixed six-byte content, deleted after both sends;
        // the asserts then work on the server's copy.
        var file = Path.GetTempFileName();
        await File.WriteAllBytesAsync(file, new byte[] { 0x25, 0x50, 0x44, 0x46, 0xFB, 0xFF });
        // The patient is written through department 1's path while this provider is given
        // department "7"; the assertions expect both to reach the same patient and document.
        var provider = new AthenaHealthProvider(athenaBase, new AthenaServerAuthentication(token), "7", "195900");

        var result = await provider.SendSessionResults(file, "E-8");
        // An unknown patient id is expected to give NotFound with result 0 rather than an
        // exception.
        var unknownPatient = await provider.SendSessionResults(file, "E-404");
        File.Delete(file);

        Assert.Equal(HttpStatusCode.OK, result.HttpStatus);
        Assert.True(result.Result > 0);
        Assert.Equal(HttpStatusCode.NotFound, unknownPatient.HttpStatus);
        Assert.Equal(0, unknownPatient.Result);
        var documents = await fhir.SearchAsync<DocumentReference>(new SearchParams().Add("patient", "E-8"));
        var document = (DocumentReference)Assert.Single(documents.Entry).Resource;
        // The returned number is the id of the created document, whose attachment must hold the
        // file's bytes unchanged.
        Assert.Equal(result.Result.ToString(), document.Id);
        Assert.Equal(new byte[] { 0x25, 0x50, 0x44, 0x46, 0xFB, 0xFF }, document.Content[0].Attachment.Data);
    }

    [Fact]
    public async System.Threading.Tasks.Task Provider_WithRefusedTokenReturnsNoHeight()
    {
        using var server = StartAthena();
        // A token string the server never issued is refused; the provider is expected to return an
        // empty list and leave PracticeId null, as in the no-practice case.
        var provider = new AthenaHealthProvider(server.BaseUrl + "athena/", new AthenaServerAuthentication("expired-token"));

        var heights = await provider.GetPatientMeasuredHeight("E-6", null);

        Assert.Empty(heights);
        Assert.Null(provider.PracticeId);
    }
}
