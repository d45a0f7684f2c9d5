/*
 * Fetches a token with the password grant. RefreshToken posts the configured Username and Password
 * as JSON to the token path under BaseAddress, with locale, software version and OS headers taken
 * from the configuration and the environment. Success replaces Token with a fresh valid
 * AccessToken, while failure marks the existing one invalid and stores the server's error body.
 * Username and Password must be set before RefreshToken is called.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using IxvaNia.Services.Model;

namespace IxvaNia;

public class ValneviaSpiroTokenManagerV2
{
    /// <summary>
    /// Configuration values are copied once here, so later changes to the configuration object are
    /// not seen.
    /// </summary>
    public ValneviaSpiroTokenManagerV2(ValneviaSpiroTokenManagerV2Configuration configuration)
    {
        SoftwareVersion = configuration.CallingSoftwareVersion;
        Locale = configuration.CallingSoftwareLocale;
        BaseAddress = configuration.BaseAddress;
    }

    private string SoftwareVersion { get; set; }
    private string Locale { get; set; }
    private string BaseAddress { get; set; }

    public AccessToken Token { get; set; } = new();

    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;

    public void FillHeaders()
    {
        var httpClient = new HttpClient();
        httpClient.DefaultRequestHeaders.Add("X-VALNEVIA-Software-Version", SoftwareVersion);
        httpClient.DefaultRequestHeaders.Add("X-VALNEVIA-Software-OS","windows");
        httpClient.DefaultRequestHeaders.Add("Accept", "application/json,application/octet-stream");
        httpClient.DefaultRequestHeaders.Add("X-Lang", Locale);
    }

    public async Task RefreshToken(IWebProxy proxy = null!)
    {
        var data = new Dictionary<string, string>
        {
            { "username", Username },
            { "password", Password },
            { "grant_type", "password" }
        };
        
        var jsonBody = JsonSerializer.Serialize(data);

        using var httpClient = new HttpClient();
        
        // The path is appended directly, so a BaseAddress ending in '/' produces a double slash
        // before token.
        var uri = new Uri(BaseAddress + "/token");
        var tokenRequest = new HttpRequestMessage(HttpMethod.Post, uri);

        httpClient.DefaultRequestHeaders.Add("X-Lang", Locale);
        httpClient.DefaultRequestHeaders.Add("X-VALNEVIA-Software-Version", SoftwareVersion);
        // Unlike FillHeaders, the OS header here carries the actual Environment.OSVersion string.
        httpClient.DefaultRequestHeaders.Add("X-VALNEVIA-Software-OS", Environment.OSVersion.ToString());

        tokenRequest.Content = new StringContent(jsonBody);

        var tokenResponse = await httpClient.SendAsync(tokenRequest);

        if (tokenResponse.IsSuccessStatusCode)
        {
            var tokenResult =
                await tokenResponse.Content.ReadFromJsonAsync<JsonNode?>();

            // A new object is assigned on success, so references to the previous Token keep the
            // old values. Fields missing from the reply leave the token strings null.
            Token = new AccessToken
            {
                is_valid = true,
                access_token = tokenResult?["access_token"]?.GetValue<string>(),
                refresh_token = tokenResult?["refresh_token"]?.GetValue<string>(),
                access_message = ""
            };
        }
        else
        {
            JsonNode? tokenResult = await tokenResponse.Content.ReadFromJsonAsync<JsonNode?>();
            // On failure the current Token instance is updated in place, and its tokens are set to
            // empty strings rather than null.
            Token.is_valid = false;
            Token.access_token = "";
            Token.refresh_token = "";
            // The error body's JSON text becomes the message. A body that parses to JSON null
            // falls back to a fixed text.
            Token.access_message = tokenResult is not null ? tokenResult.ToString() : "Unable to get information from servlet!";
        }
    }
}
