/*
 * Runs end-to-end tests of the IxvaNia clients against a web API process started by
 * ValneviaWebApiServer. The fixture writes users, clients, a survey, one firmware file and one
 * manual into a temp folder. It then starts the API DLL on a free loopback port with that folder
 * and polls the health route until it answers. xUnit builds one fixture for the IxvaNiaTests
 * class, so all its tests share one server and its recorded data, and tests that read records back
 * use a fresh GUID email to find their own. Dispose kills the process if it is still running.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using IxvaNia;
using IxvaNia.Services;
using IxvaNia.Services.Activation;
using IxvaNia.Services.Model;
using IxvaNia.V1;
using IxvaNia.V3;
using IxvaNia.V5;
using Newtonsoft.Json.Linq;
using SeltaVel;
using Xunit;

namespace DrataRa.Tests;

/// <summary>
/// Starts the stand-in of the maker's web API (stubs/ValneviaWebApi) on a free port of 127.0.0.1 with a folder of its own
/// </summary>
public sealed class ValneviaWebApiServer : IDisposable
{
    /// <summary>
    /// User and Password go into users.json and are reused by the tests, so signing in with them
    /// succeeds and any other password fails.
    /// </summary>
    public const string User = "anna@example.org";
    public const string Password = "spiro-2024";
    public const string FirmwareName = "spirolab_new_ver123_IT-EN_M_A@boot.bin";
    public static readonly byte[] FirmwareBytes = [1, 2, 3, 4, 5];

    private readonly Process _process;

    public ValneviaWebApiServer()
    {
        // The ??= sets each log folder only when none is set yet, so any later fixture in the same
        // test process keeps the first folders.
        ValneviaLogger.ErrorLogFilePath ??= Directory.CreateTempSubdirectory("ixvania-errors").FullName;
        ValneviaLogger.DebugLogFilePath ??= Directory.CreateTempSubdirectory("ixvania-debug").FullName;

        var folder = Directory.CreateTempSubdirectory("valnevia-webapi").FullName;
        // With $$ the single braces stay literal JSON, and only the doubled-brace holes are filled
        // with User and Password.
        File.WriteAllText(Path.Combine(folder, "users.json"), $$"""[{"username":"{{User}}","password":"{{Password}}"}]""");
        // The legacy token managers in the tests sign in with this client id and secret; with any
        // other secret the legacy call returns null.
        File.WriteAllText(Path.Combine(folder, "clients.json"), """[{"client_id":"spiro","client_secret":"s3cret"}]""");
        // One survey with id 3: question 1 is free text, and question 2 is mandatory, has type 1
        // and offers choices 21 and 22. The survey test expects these back as MULTIPLE_CHOICE with
        // Daily and Weekly.
        File.WriteAllText(Path.Combine(folder, "surveys.json"), """
            {"survey_id":3,"questions":[
              {"Id":1,"SurveyType":0,"Question":"What would you improve?"},
              {"Id":2,"SurveyType":1,"Question":"How often do you test?","IsMandatory":true,
               "Choices":[{"Id":21,"Text":"Daily"},{"Id":22,"Text":"Weekly"}]}]}
            """);
        // The firmware sits under a folder named by the device PID in hex, so a request for 5A
        // lists it and one for 7F lists nothing. The firmware test expects the listed name,
        // version, brand and languages to match this file name.
        Directory.CreateDirectory(Path.Combine(folder, "firmware", "5A"));
        File.WriteAllBytes(Path.Combine(folder, "firmware", "5A", FirmwareName), FirmwareBytes);
        // Only Spirodoc gets a manual, stored in an IT folder, so the listing for Smartone is
        // expected to be empty.
        Directory.CreateDirectory(Path.Combine(folder, "manuals", "Spirodoc", "IT"));
        File.WriteAllText(Path.Combine(folder, "manuals", "Spirodoc", "IT", "spirodoc.pdf"), "%PDF-manual");

        Port = FreePort();
        // The API runs as a separate dotnet process, started from ValneviaWebApi.dll in the test
        // assembly's base directory, with the port and data folder passed as arguments.
        _process = Process.Start(new ProcessStartInfo("dotnet")
        {
            ArgumentList = { Path.Combine(AppContext.BaseDirectory, "ValneviaWebApi.dll"), "--Port", Port.ToString(), "--DataFolder", folder },
            RedirectStandardOutput = true,
            RedirectStandardError = true
        })!;

        using var http = new HttpClient();
        var deadline = DateTime.Now.AddSeconds(30);
        // Polls the health route, sleeping 200 ms after each connection failure. The failure
        // surfaces from .Result as an AggregateException and is swallowed only while the 30 second
        // deadline holds and the process is still running; otherwise it escapes and the fixture
        // fails to start.
        while (true)
        {
            try
            {
                if (http.GetAsync(ApiUrl + "health").Result.IsSuccessStatusCode) break;
            }
            catch (AggregateException) when (DateTime.Now < deadline && !_process.HasExited)
            {
                Thread.Sleep(200);
            }
        }
    }

    public int Port { get; }

    public string Host => $"http://127.0.0.1:{Port}";

    public string ApiUrl => Host + "/api/apps/desktop/2.x/";

    /// <summary>
    /// Port 0 lets the system pick a free loopback port, and the listener stops at once so only the
    /// number is kept. UnreachableServerIsHandled relies on nothing being bound to such a port.
    /// </summary>
    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Sets no username or password on the token manager, so the client starts signed out; the
    /// startup-without-sign-in test depends on this.
    /// </summary>
    public static ValneviaSpiroClientV2 ClientV2(string baseUrl)
    {
        var tokenManager = new ValneviaSpiroTokenManagerV2(new ValneviaSpiroTokenManagerV2Configuration(baseUrl)
        {
            CallingSoftwareVersion = "2.0.0",
            CallingSoftwareLocale = "en-US"
        });
        return new ValneviaSpiroClientV2(new ValneviaSpiroClientV2Configuration { TokenManager = tokenManager, BaseUrl = baseUrl }, false);
    }

    /// <summary>
    /// Callers rely on the login leaving this same client signed in for later calls, as the two
    /// startup tests show by contrast.
    /// </summary>
    public async Task<ValneviaSpiroClientV2> SignedInClient()
    {
        var client = ClientV2(ApiUrl);
        await client.SendLoginRequestAsync(new LoginRequest(User, Password));
        return client;
    }

    /// <summary>
    /// Reads back the JSON array the API recorded under /stub/ for one kind of request. Since the
    /// server lives for the whole class, the array also holds entries sent by other tests.
    /// </summary>
    public JArray Received(string kind)
    {
        using var http = new HttpClient();
        return JArray.Parse(http.GetStringAsync($"{Host}/stub/{kind}").Result);
    }

    public void Dispose()
    {
        if (!_process.HasExited) _process.Kill();
        _process.Dispose();
    }
}

public class IxvaNiaTests : IClassFixture<ValneviaWebApiServer>
{
    private readonly ValneviaWebApiServer _server;

    public IxvaNiaTests(ValneviaWebApiServer server)
    {
        _server = server;
    }

    [Theory]
    [InlineData(ValneviaWebApiServer.Password, LoginResult.Bearer_Token)]
    [InlineData("wrong", LoginResult.Invalid_Credentials)]
    public async Task SignInWithCredentials(string password, LoginResult expected)
    {
        var client = ValneviaWebApiServer.ClientV2(_server.ApiUrl);

        var response = await client.SendLoginRequestAsync(new LoginRequest(ValneviaWebApiServer.User, password));

        Assert.Equal(expected, response.LoginResult);
        // A bearer token is present exactly when the login result is Bearer_Token.
        Assert.Equal(expected == LoginResult.Bearer_Token, response.BearerToken != null);
    }

    [Theory]
    [InlineData(ValneviaWebApiServer.Password, true)]
    [InlineData("wrong", false)]
    public async Task TokenRefreshSignsInWithTheManagersCredentials(string password, bool valid)
    {
        var tokenManager = new ValneviaSpiroTokenManagerV2(new ValneviaSpiroTokenManagerV2Configuration(_server.ApiUrl))
        {
            Username = ValneviaWebApiServer.User,
            Password = password
        };
        var client = new ValneviaSpiroClientV2(new ValneviaSpiroClientV2Configuration { TokenManager = tokenManager, BaseUrl = _server.ApiUrl }, false);

        // RefreshToken signs in with the Username and Password set on the token manager. With the
        // right password the token is valid, has an access token and an empty message; with the
        // wrong one it has none of these.
        var token = await client.RefreshToken();

        Assert.Equal(valid, token.is_valid);
        Assert.Equal(valid, !string.IsNullOrEmpty(token.access_token));
        Assert.Equal(valid, token.access_message == "");
    }

    [Fact]
    public async Task StartupAfterSignInIsAnsweredButActivatesNothing()
    {
        var client = await _server.SignedInClient();

        var response = await client.SendStartupRequestAsync(new StartupRequest("PRG-1", ValneviaWebApiServer.User, new Platform("Linux", "x64")));

        // Even when signed in, startup answers Nok with no activation code, gives a non-empty
        // message and asks for no token refresh.
        Assert.Equal(StartupResult.Nok, response.StartupResult);
        Assert.Null(response.ActivationCode);
        Assert.False(string.IsNullOrEmpty(response.Message));
        Assert.False(response.NeedRefreshToken);
    }

    [Fact]
    public async Task StartupWithoutSignInAsksToSignInAgain()
    {
        var client = ValneviaWebApiServer.ClientV2(_server.ApiUrl);

        var response = await client.SendStartupRequestAsync(new StartupRequest("PRG-1", ValneviaWebApiServer.User, new Platform("Linux", "x64")));

        // Without a prior sign-in the answer asks for a token refresh instead.
        Assert.True(response.NeedRefreshToken);
    }

    [Fact]
    public async Task FeedbackIsStoredAndReadBack()
    {
        var client = await _server.SignedInClient();

        var response = await client.SendFeedbackAsync(new FeedbackRequestV3(3, true, "Clear report layout", "-----", "-----", 5, "2.0.0", "Linux", "PC"));

        Assert.True(response.Saved);
        // The test checks with Contains rather than Single, since the shared server keeps every
        // feedback entry it has received.
        Assert.Contains(_server.Received("feedback"), f => (string)f["text"] == "Clear report layout" && (int)f["rating"] == 5);
    }

    [Fact]
    public async Task SurveyIsAskedAnsweredOnceAndReadBack()
    {
        var client = await _server.SignedInClient();
        // A fresh email is used because the survey is offered only until that email has answered,
        // and the server keeps this state across tests.
        var email = $"s{Guid.NewGuid():N}@example.org";

        var survey = await client.AskForInstantSurveyAsync(new InstantSurveyGetRequestV3("2.0.0", "PRG-1", email, "en", 0, "ITA"));
        Assert.True(survey.IsAvailable);
        Assert.Equal(3, survey.SurveyId);
        Assert.Equal(SurveyType.MULTIPLE_CHOICE, survey.Questions!.Single(q => q.IsMandatory).SurveyType);
        Assert.Equal(new[] { "Daily", "Weekly" }, survey.Questions[1].Choices!.Select(c => c.Text));

        // Question 1 gets the text "Nothing" with choice id 0, and question 2 gets empty text with
        // choice 22. The second stored answer must carry that 22 back.
        var answers = survey.Questions.Select(q => new SurveySendElement(q.Id, q.Id == 1 ? "Nothing" : "") { Id = q.Id == 2 ? 22 : 0 }).ToList();
        var sent = await client.SendInstantSurveyAsync(new InstantSurveySendRequestV3("2.0.0", "PRG-1", email, answers));
        var again = await client.AskForInstantSurveyAsync(new InstantSurveyGetRequestV3("2.0.0", "PRG-1", email, "en", 0, "ITA"));

        Assert.True(sent.Accepted);
        // After one submission the same email is no longer offered the survey.
        Assert.False(again.IsAvailable);
        var stored = Assert.Single(_server.Received("survey-answers"), a => (string)a["email"] == email);
        Assert.Equal(22, (int)stored["answers"]![1]!["id"]!);
    }

    [Fact]
    public async Task FirmwareOfTheDeviceIsListedAndDownloaded()
    {
        var client = await _server.SignedInClient();

        var firmwares = (await client.GetFirmwaresAsync(new FirmwareRequest { DevicePid_Hex = "5A" })).ToList();
        var none = await client.GetFirmwaresAsync(new FirmwareRequest { DevicePid_Hex = "7F" });
        var bytes = await client.DownloadFirmwareAsync(ValneviaWebApiServer.FirmwareName);

        var firmware = Assert.Single(firmwares);
        Assert.Equal("Spirolab new", firmware.DeviceName);
        Assert.Equal("12.3", firmware.Version);
        Assert.Equal('M', firmware.Brand);
        Assert.Equal(new[] { "IT", "EN" }, firmware.Localization);
        Assert.Empty(none);
        Assert.Equal(ValneviaWebApiServer.FirmwareBytes, bytes);
        // A name that climbs out of the firmware folder is expected to yield null rather than
        // another file's contents.
        Assert.Null(await client.DownloadFirmwareAsync("../users.json"));
    }

    [Fact]
    public async Task ManualsOfTheDeviceAreListedAndDownloaded()
    {
        var client = await _server.SignedInClient();

        var manuals = await client.GetAvailableManualsForDeviceAsync("Spirodoc");
        var manual = Assert.Single(manuals.Resources!);
        var download = await client.DownloadResourceByIdAsync(manual.Key);

        // The expected name and language are the manual's file name and its IT folder.
        Assert.Equal(("spirodoc.pdf", "IT"), (manual.Name, manual.Language));
        Assert.Equal(HttpStatusCode.OK, download.HttpStatus);
        Assert.Equal("%PDF-manual", System.Text.Encoding.UTF8.GetString(download.Bytes!));
        Assert.Empty((await client.GetAvailableManualsForDeviceAsync("Smartone")).Resources!);
    }

    [Fact]
    public async Task ErrorsAnalyticsAndActiveUsersAreStoredThroughTheLegacyClient()
    {
        // The legacy client takes the identity URL, client id, secret and a fourth value, then a
        // core API URL. Here that URL is v1, used for errors, analytics and setup; the licence
        // tests use v2.
        var tokenManager = new ValneviaSpiroTokenManager(_server.Host + "/identityauth", "spiro", "s3cret", "mirspiro");
        var client = new ValneviaSpiroClient(tokenManager, _server.Host + "/corewebapi/v1");
        var email = $"e{Guid.NewGuid():N}@example.org";

        var error = await client.SendError(new ApplicationErrorRequest(new InvalidOperationException("turbine lost"), email, "PRG-1"));
        var analytics = await client.SendAnalyticsV4(new IxvaNia.V4.NET.AnalyticsRequestV4 { UserName = "Spiro 2.0 WIN", ProgramId = "PRG-1" });
        var activeUser = await client.ComunicateActiveUser(email);

        Assert.True(error.Saved);
        Assert.True(analytics.IsReceived);
        // Announcing an active user returns an empty string when the server accepts it.
        Assert.Equal("", activeUser);
        Assert.Contains(_server.Received("errors"), e => (string)e["email"] == email && (string)e["message"] == "turbine lost");
        Assert.Contains(_server.Received("active-users"), u => (string)u["email"] == email);
    }

    [Fact]
    public async Task LicenceRequestsAreRefused()
    {
        var tokenManager = new ValneviaSpiroTokenManager(_server.Host + "/identityauth", "spiro", "s3cret", "mirspiro");
        var client = new ValneviaSpiroClient(tokenManager, _server.Host + "/corewebapi/v2");

        var activation = await client.RequestLicenseActivation(new LicenseActivationRequest(ValneviaWebApiServer.User, "PRG-1", "LIC-0001", "en"));
        var available = await client.IsLicenseAvailable(new LicenseAvailableRequest(ValneviaWebApiServer.User, "PRG-1", LicenseTypes.Spiro, "en"));
        var platinum = await (await _server.SignedInClient()).SendPlatinumRequestAsync(new PlatinumRequest("PLT-0001", "PRG-1"));

        // No licence is known to the server, so activation is Denied, availability fails and the
        // platinum request reports the licence as absent.
        Assert.Equal(ActivationResult.Denied, activation.Result);
        Assert.False(available.IsSuccessful);
        Assert.Equal(PlatinumResult.PlatinumLicenceNotPresentInDb, platinum.PlatinumResult);
    }

    [Fact]
    public async Task ClientWithAWrongSecretGetsNoAnswer()
    {
        var tokenManager = new ValneviaSpiroTokenManager(_server.Host + "/identityauth", "spiro", "guess", "mirspiro");
        var client = new ValneviaSpiroClient(tokenManager, _server.Host + "/corewebapi/v2");

        // With a secret that is not in clients.json the legacy call returns null rather than
        // throwing.
        Assert.Null(await client.RequestLicenseActivation(new LicenseActivationRequest(ValneviaWebApiServer.User, "PRG-1", "LIC-0001", "en")));
    }

    [Fact]
    public async Task UnreachableServerIsHandled()
    {
        // Nothing listens on a freshly freed port, so every call fails to connect. Each client
        // method is expected to report this in its result (false, empty, error text or
        // Server_Error) instead of throwing.
        var url = $"http://127.0.0.1:{ValneviaWebApiServer.FreePort()}/api/apps/desktop/2.x/";
        var client = ValneviaWebApiServer.ClientV2(url);
        var legacy = new ValneviaSpiroClient(new ValneviaSpiroTokenManager(url + "identityauth", "spiro", "s3cret", "mirspiro"), url);

        Assert.False(await client.HealthCheckAsync());
        Assert.False(string.IsNullOrEmpty((await client.SendStartupRequestAsync(new StartupRequest("PRG-1", "a@b.c", new Platform()))).ErrorMessage));
        Assert.Empty(await client.GetFirmwaresAsync(new FirmwareRequest { DevicePid_Hex = "5A" }));
        Assert.False((await client.SendFeedbackAsync(new FeedbackRequestV3(1, true, "x", "-", "-", 3, "2", "L", "P"))).Saved);
        Assert.Equal(LoginResult.Server_Error, (await client.SendLoginRequestAsync(new LoginRequest("a", "b"))).LoginResult);
        Assert.False(string.IsNullOrEmpty((await legacy.CheckVersion(ValneviaSpiroClientApplication.ValneviaSpiro)).Error));
    }

    [Fact]
    public async Task SetupDownloadWithNoSetupGivesNoStream()
    {
        var client = new ValneviaSpiroClient(new ValneviaSpiroTokenManager(_server.Host + "/identityauth", "spiro", "s3cret", "mirspiro"), _server.Host + "/corewebapi/v1");

        // The data folder holds no setup file, so the download returns null instead of a stream.
        Assert.Null(await client.DownloadSetupFile());
    }
}
