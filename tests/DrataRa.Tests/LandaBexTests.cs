using System.Net;
using GaltaTia.Models.Authentication;
using LandaBex.Token;
using ObveLio.Implementations;
using Xunit;

namespace DrataRa.Tests;

/// <summary>
/// SMART on FHIR against the FHIR stand-in. The login opens the authorize address in the system browser
/// (xdg-open on Linux, where these tests run): they put first on PATH an xdg-open that fetches the address and follows the
/// stand-in's redirect to the app's loopback listener, as a browser would. Tests here run one at a time
/// (the app listens on the fixed http://localhost:7070/).
/// </summary>
public class LandaBexTests
{
    /// <summary>
    /// Together with _browserReady this makes the PATH change happen once per process, even when
    /// two threads get here together.
    /// </summary>
    private static readonly object BrowserLock = new();
    private static bool _browserReady;

    private static void UseStandInBrowser()
    {
        lock (BrowserLock)
        {
            if (_browserReady)
            {
                return;
            }
            // The script sits in a fresh temp folder under the name xdg-open, and that folder is
            // put first on PATH, so it is found before any system xdg-open.
            var folder = Directory.CreateTempSubdirectory("landabex-browser").FullName;
            var script = Path.Combine(folder, "xdg-open");
            File.WriteAllText(script, "#!/bin/sh\n(curl -s -L --max-time 20 \"$1\" > /dev/null 2>&1 &)\nexit 0\n");
            File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            // The flag is set only after PATH has changed, so an exception above leaves the next
            // call to try again.
            _browserReady = true;
        }
    }

    private static async Task<GaltaTia.Models.InteroperabilityResult<SmartOauth2Token>> Login(SmartTokenManager manager)
    {
        UseStandInBrowser();
        // WaitAsync turns a login that never completes, because no redirect reached the listener,
        // into a TimeoutException instead of a hung test.
        return await manager.GetToken().WaitAsync(TimeSpan.FromSeconds(30));
    }

    [Fact]
    public async System.Threading.Tasks.Task EndpointDiscovery_FindsSmartEndpointsOnlyOnSmartServer()
    {
        using var server = FhirStandIn.Start();
        using var other = FhirStandIn.Start();
        var otherUrl = other.FhirBaseUrl;
        other.Dispose();

        Assert.True(await new SmartTokenManager(server.FhirBaseUrl).IsEndpointValid());
        Assert.False(await new SmartTokenManager(otherUrl).IsEndpointValid());
    }

    [Fact]
    public async System.Threading.Tasks.Task TokenFlow_RegistersLogsInAndExchangesCodeForUsableToken()
    {
        using var server = FhirStandIn.Start(o => o.RequireToken = true);

        var result = await Login(new SmartTokenManager(server.FhirBaseUrl));

        Assert.Equal(HttpStatusCode.OK, result.HttpStatus);
        Assert.False(string.IsNullOrEmpty(result.Result.Token));
        Assert.False(string.IsNullOrEmpty(result.Result.RefreshToken));
        Assert.Equal(server.FhirBaseUrl, result.Result.FhirServerBaseUrl);
        await FhirStandIn.Client(server.FhirBaseUrl, result.Result.Token)
            .UpdateAsync(FhirStandIn.Patient("s1", "Eva", "Gallo", "1999-12-31", Hl7.Fhir.Model.AdministrativeGender.Female));
        var patient = await new FhirPatientDemographicsGetter(server.FhirBaseUrl, new ServerAuthentication(result.Result.Token)).GetPatient("s1");
        Assert.Equal("Gallo", patient.Result.LastName);
    }

    [Fact]
    public async System.Threading.Tasks.Task TokenFlow_ExpiredTokenIsRefreshed()
    {
        // A lifetime of zero means the first token is already expired, so the second GetToken must
        // use the refresh token rather than the browser.
        using var server = FhirStandIn.Start(o => o.TokenLifetimeSeconds = 0);
        var manager = new SmartTokenManager(server.FhirBaseUrl);

        var first = await Login(manager);
        var refreshed = await manager.GetToken();

        Assert.Equal(HttpStatusCode.OK, refreshed.HttpStatus);
        Assert.NotEqual(first.Result.Token, refreshed.Result.Token);
        Assert.NotEqual(first.Result.RefreshToken, refreshed.Result.RefreshToken);
    }

    [Fact]
    public async System.Threading.Tasks.Task TokenFlow_WrongClientSecretIsRefused()
    {
        // Only smart-app with secret "right" is registered. The manager presents that id with
        // "wrong", and the exchange comes back as 401 with no token.
        using var server = FhirStandIn.Start(o => o.Clients["smart-app"] = "right");

        var result = await Login(new SmartTokenManager(server.FhirBaseUrl, "smart-app", "wrong"));

        Assert.Null(result.Result);
        Assert.Equal(HttpStatusCode.Unauthorized, result.HttpStatus);
    }

    [Fact]
    public async System.Threading.Tasks.Task TokenFlow_TokenCarriesRegisteredClientId()
    {
        using var server = FhirStandIn.Start();

        var result = await Login(new SmartTokenManager(server.FhirBaseUrl));

        Assert.False(string.IsNullOrEmpty(result.Result.ClientId));
    }
}
