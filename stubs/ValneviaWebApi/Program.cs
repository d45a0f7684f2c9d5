// Stand-in for the maker's web API (not the real service), on 127.0.0.1 only.
// Settings (command line --Name value, or environment VALNEVIAWEBAPI_Name): Port (default 5080), DataFolder (default ./data).
// Serves the routes IxvaNia's clients call: /identityauth (client-credentials tokens for ValneviaSpiroClient),
// /corewebapi/{v}/... (ValneviaSpiroClient) and /api/apps/desktop/{channel}/... (ValneviaSpiroClientV2).
// It stores feedback, survey answers, analytics, errors and hardware logs, signs in against the users of
// its folder and lists the firmware and manual files of its folder. Its ArtiQ answers are plain results derived from
// the request (Artiq.cs), not an AI's. Its activation, licence and platinum answers
// always refuse. GET /stub/{kind} reads back what it was sent.
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ValneviaWebApi;

// Top-level statements configure a minimal-API host, map its routes and run it; the functions
// after app.Run are local functions, and the non-static ones share the one Store made before
// Build. Guarded POST handlers go through Authorized, which answers 401 when the Bearer token has
// no subject in the store, then reads the body: an empty body becomes an empty object, and text
// that is not JSON gives 400. Many handlers save a deep copy stamped with the subject and UTC
// receipt time. Field lookups ignore case and take the first non-null name given, and a flag picks
// legacy PascalCase or 2.x snake-case keys.
var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
builder.Configuration.AddEnvironmentVariables("VALNEVIAWEBAPI_");
var port = builder.Configuration.GetValue("Port", 5080);
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
builder.Logging.ClearProviders();

var store = new Store(builder.Configuration["DataFolder"] ?? Path.Combine(Directory.GetCurrentDirectory(), "data"));
var app = builder.Build();

// clients join paths by concatenation ("2.x/" + "/token"): collapse repeated slashes before routing
app.Use((ctx, next) =>
{
    ctx.Request.Path = new PathString(Regex.Replace(ctx.Request.Path.Value ?? "/", "/{2,}", "/"));
    return next(ctx);
});
app.UseRouting();

const string ActivationRefusal = "Activation is not available on this server";

#region Identity (client credentials)

var identity = app.MapGroup("/identityauth");
identity.MapGet("/.well-known/openid-configuration", (HttpContext ctx) => Json(new JObject
{
    ["issuer"] = Host(ctx) + "/identityauth",
    ["token_endpoint"] = Host(ctx) + "/identityauth/connect/token",
    ["jwks_uri"] = Host(ctx) + "/identityauth/.well-known/openid-configuration/jwks",
    ["grant_types_supported"] = new JArray("client_credentials")
}));
identity.MapGet("/.well-known/openid-configuration/jwks", () => Json(new JObject { ["keys"] = new JArray() }));
identity.MapPost("/connect/token", async (HttpContext ctx) =>
{
    var form = await ctx.Request.ReadFormAsync();
    var (clientId, clientSecret) = BasicCredentials(ctx) ?? (form["client_id"].ToString(), form["client_secret"].ToString());

    if (form["grant_type"] != "client_credentials")
    {
        return Json(new JObject { ["error"] = "unsupported_grant_type" }, 400);
    }

    if (!store.IsClient(clientId, clientSecret))
    {
        return Json(new JObject { ["error"] = "invalid_client" }, 400);
    }

    var (access, _) = store.IssueTokens("client:" + clientId);
    return Json(new JObject { ["access_token"] = access, ["expires_in"] = 3600, ["token_type"] = "Bearer", ["scope"] = form["scope"].ToString() });
});

#endregion

#region Legacy API (ValneviaSpiroClient)

var legacy = app.MapGroup("/corewebapi/{apiVersion}");

legacy.MapGet("/version/download", () => store.LatestSetup() is { } setup ? Results.File(setup.File, "application/octet-stream") : Results.NotFound());

legacy.MapPost("/firmware", Task<IResult> (HttpContext ctx) => Authorized(ctx, async (_, body) =>
    Json(new JArray(store.FirmwareFiles(Str(body, "DevicePid_Hex", "device_pid")).Select(f => FirmwareEntry(f, false))))));
legacy.MapGet("/firmware", (HttpContext ctx) => AuthorizedGet(ctx, _ => DownloadFirmware(ctx.Request.Query["name"])));
legacy.MapGet("/manual", (HttpContext ctx) => AuthorizedGet(ctx, _ => DownloadManual(ctx.Request.Query["device"])));

foreach (var route in new[] { "/activation", "/activation/CheckEmailActivation", "/CheckEmailActivation", "/activation/Licenses" })
{
    legacy.MapPost(route, Task<IResult> (HttpContext ctx) => Authorized(ctx, (_, _) =>
        Task.FromResult(Json(new JObject { ["result"] = "Denied", ["message"] = ActivationRefusal }))));
}

legacy.MapPost("/activation/LicenseAvailable", Task<IResult> (HttpContext ctx) => Authorized(ctx, (_, _) =>
    Task.FromResult(Json(new JObject { ["is_successful"] = false, ["expiring_date"] = null, ["message"] = ActivationRefusal }))));

legacy.MapPost("/feedback", Task<IResult> (HttpContext ctx) => Authorized(ctx, (subject, body) => Task.FromResult(Json(SaveFeedback(subject, body)))));
legacy.MapPost("/instantsurvey/ask", Task<IResult> (HttpContext ctx) => Authorized(ctx, (_, body) => Task.FromResult(Json(AskSurvey(body, false)))));
legacy.MapPost("/instantsurvey/save", Task<IResult> (HttpContext ctx) => Authorized(ctx, (_, body) => Task.FromResult(Json(SaveSurvey(body)))));
legacy.MapPost("/analytics", Task<IResult> (HttpContext ctx) => Authorized(ctx, (subject, body) => Task.FromResult(Json(SaveAnalytics(subject, body)))));
legacy.MapPost("/errors", Task<IResult> (HttpContext ctx) => Authorized(ctx, (subject, body) =>
{
    store.Save("errors", Stamp(subject, body));
    return Task.FromResult(Json(new JObject { ["saved"] = true }));
}));
legacy.MapPost("/activeusercommunication", Task<IResult> (HttpContext ctx) => Authorized(ctx, (subject, body) =>
    Task.FromResult(Json(SaveActiveUser(subject, body) ?? ""))));

legacy.MapPost("/version/switchVersion", Task<IResult> (HttpContext ctx) => Authorized(ctx, (subject, body) =>
    Task.FromResult(Json(SaveSwitch(subject, body) ?? ""))));
legacy.MapPost("/version/startup", Task<IResult> (HttpContext ctx) => Authorized(ctx, (_, _) =>
{
    var setup = store.LatestSetup();
    return Task.FromResult(Json(setup == null
        ? new JObject { ["Error"] = "No version available" }
        : new JObject
        {
            ["Required"] = false,
            ["Version"] = setup.Value.Version,
            ["Url"] = $"{Host(ctx)}/corewebapi/{ctx.Request.RouteValues["apiVersion"]}/version/download/",
            ["Error"] = ""
        }));
}));

#endregion

#region 2.x API (ValneviaSpiroClientV2)

var v2 = app.MapGroup("/api/apps/desktop/{channel}");

v2.MapGet("/health", () => Results.Text("OK"));

v2.MapPost("/token", async (HttpContext ctx) =>
{
    var body = await ReadBody(ctx);
    var username = Str(body, "username");

    if (Str(body, "grant_type") != "password" || !store.IsUser(username, Str(body, "password")))
    {
        return Json(new JObject { ["message"] = "Wrong username or password" }, 401);
    }

    var (access, refresh) = store.IssueTokens(username);
    return Json(new JObject { ["access_token"] = access, ["refresh_token"] = refresh });
});
v2.MapPost("/login", async (HttpContext ctx) =>
{
    var body = await ReadBody(ctx);
    var username = Str(body, "username");

    if (!store.IsUser(username, Str(body, "password")))
    {
        return Json(new JObject { ["message"] = "Wrong username or password" }, 400);
    }

    var (access, refresh) = store.IssueTokens(username);
    return Json(new JObject { ["access_token"] = access, ["refresh_token"] = refresh });
});
v2.MapPost("/token/delete", Task<IResult> (HttpContext ctx) => Authorized(ctx, (_, body) => Task.FromResult(Json(
    store.DeleteRefreshToken(Str(body, "refresh_token")) ? new JObject { ["errors"] = null } : new JObject { ["errors"] = "Unknown refresh token" }))));

v2.MapPost("/startup", Task<IResult> (HttpContext ctx) => Authorized(ctx, (_, body) =>
{
    if (string.IsNullOrWhiteSpace(Str(body, "program_id")) || string.IsNullOrWhiteSpace(Str(body, "activation_code")))
    {
        return Task.FromResult(Json(new JObject { ["status"] = "Nok", ["errors"] = "program_id and activation_code are required" }, 400));
    }

    var setup = store.LatestSetup();
    return Task.FromResult(Json(new JObject
    {
        ["status"] = "Nok",
        ["activation_code"] = null,
        ["message"] = ActivationRefusal,
        ["errors"] = "",
        ["features"] = new JArray(),
        ["available_features"] = new JArray(),
        ["update"] = setup == null ? null : new JObject
        {
            ["required"] = false,
            ["version"] = setup.Value.Version,
            ["url"] = $"{Host(ctx)}/api/apps/desktop/{ctx.Request.RouteValues["channel"]}/version/download",
            ["file_size"] = new FileInfo(setup.Value.File).Length
        }
    }));
}));
v2.MapGet("/version/download", () => store.LatestSetup() is { } setup ? Results.File(setup.File, "application/octet-stream") : Results.NotFound());
v2.MapPost("/platinum", Task<IResult> (HttpContext ctx) => Authorized(ctx, (_, _) =>
    Task.FromResult(Json(new JObject { ["status"] = "PlatinumLicenceNotPresentInDb", ["message"] = ActivationRefusal, ["errors"] = "" }))));
v2.MapPost("/version/switch", Task<IResult> (HttpContext ctx) => Authorized(ctx, (subject, body) =>
    Task.FromResult(Json(new JObject { ["errors"] = SaveSwitch(subject, body) ?? "" }))));

v2.MapGet("/configuration", (HttpContext ctx) => AuthorizedGet(ctx, _ =>
{
    var custom = store.PathOf("configuration", "custom_configuration");
    var advertisements = store.PathOf("configuration", "advertisements");
    return Json(new JObject
    {
        ["custom_configuration"] = File.Exists(custom) ? Convert.ToBase64String(File.ReadAllBytes(custom)) : null,
        ["advertisements"] = new JArray((Directory.Exists(advertisements) ? Directory.GetFiles(advertisements).Order() : Enumerable.Empty<string>()).Select((f, i) => new JObject
        {
            ["key"] = Path.GetFileNameWithoutExtension(f),
            ["content"] = Convert.ToBase64String(File.ReadAllBytes(f)),
            ["priority"] = i
        })),
        ["errors"] = ""
    });
}));
v2.MapGet("/configuration/dds", (HttpContext ctx) => AuthorizedGet(ctx, _ =>
{
    var dds = store.PathOf("configuration", "dds.json");
    return Json(new JObject { ["configurations"] = File.Exists(dds) ? File.ReadAllText(dds) : null, ["errors"] = "" });
}));

v2.MapPost("/firmware", Task<IResult> (HttpContext ctx) => Authorized(ctx, async (_, body) =>
    Json(new JArray(store.FirmwareFiles(Str(body, "device_pid")).Select(f => FirmwareEntry(f, true))))));
v2.MapGet("/firmware/download", (HttpContext ctx) => AuthorizedGet(ctx, _ => DownloadFirmware(ctx.Request.Query["name"])));
v2.MapGet("/manuals", (HttpContext ctx) => AuthorizedGet(ctx, _ => Json(new JObject
{
    ["resources"] = new JArray(store.Manuals(ctx.Request.Query["device"]).Select(m => new JObject
    {
        ["key"] = m.Key,
        ["name"] = Path.GetFileName(m.File),
        ["language"] = m.Language,
        ["date"] = File.GetLastWriteTimeUtc(m.File).ToString("yyyy-MM-ddTHH:mm:ss")
    })),
    ["errors"] = ""
})));
v2.MapGet("/manuals/download", (HttpContext ctx) => AuthorizedGet(ctx, _ => DownloadManual(ctx.Request.Query["device"])));
v2.MapGet("/resources/{key}", (HttpContext ctx, string key) => AuthorizedGet(ctx, _ =>
    store.FindManualByKey(key) is { } path ? Results.File(path, "application/octet-stream") : Results.NotFound()));

v2.MapPost("/feedback", Task<IResult> (HttpContext ctx) => Authorized(ctx, (subject, body) => Task.FromResult(Json(SaveFeedback(subject, body)))));
v2.MapPost("/instantsurvey/ask", Task<IResult> (HttpContext ctx) => Authorized(ctx, (_, body) => Task.FromResult(Json(AskSurvey(body, true)))));
v2.MapPost("/instantsurvey/save", Task<IResult> (HttpContext ctx) => Authorized(ctx, (_, body) => Task.FromResult(Json(SaveSurvey(body)))));
v2.MapPost("/analytics", Task<IResult> (HttpContext ctx) => Authorized(ctx, (subject, body) => Task.FromResult(Json(SaveAnalytics(subject, body)))));
v2.MapPost("/rfid-turbine/analytics", Task<IResult> (HttpContext ctx) => Authorized(ctx, (subject, body) =>
{
    if (body["turbines"] is not JArray { Count: > 0 } turbines || turbines.Any(t => string.IsNullOrWhiteSpace(Str(t as JObject, "serial_number"))))
    {
        return Task.FromResult(Json(new JObject { ["success"] = false, ["errors"] = "turbines with their serial_number are required" }));
    }

    store.Save("rfid-turbine-analytics", Stamp(subject, body));
    return Task.FromResult(Json(new JObject { ["success"] = true, ["errors"] = "" }));
}));
v2.MapPost("/activeusercommunication", Task<IResult> (HttpContext ctx) => Authorized(ctx, (subject, body) =>
    Task.FromResult(Json(new JObject { ["errors"] = SaveActiveUser(subject, body) ?? "" }))));
v2.MapPost("/hardware-logs", Task<IResult> (HttpContext ctx) => Authorized(ctx, (subject, body) =>
{
    if (body["logs"] is not JArray { Count: > 0 })
    {
        return Task.FromResult(Json(new JObject { ["is_sent"] = false, ["errors"] = "logs are required" }));
    }

    store.Save("hardware-logs", Stamp(subject, body));
    return Task.FromResult(Json(new JObject { ["is_sent"] = true, ["errors"] = "" }));
}));
v2.MapPost("/one-time-token", Task<IResult> (HttpContext ctx) => Authorized(ctx, (subject, body) =>
{
    var (access, _) = store.IssueTokens(subject);
    var action = Uri.EscapeDataString(Str(body, "action") ?? "home");
    return Task.FromResult(Json(new JObject { ["url"] = $"{Host(ctx)}/myvalnevia/{action}?ott={access}", ["errors"] = "" }));
}));
v2.MapPost("/omnidoc/session", Task<IResult> (HttpContext ctx) => Authorized(ctx, (subject, body) =>
{
    var missing = new[] { "patient", "pdf" }.Where(k => body[k] == null || body[k].Type == JTokenType.Null).Select(k => k + " is required").ToList();
    if (missing.Count > 0)
    {
        return Task.FromResult(Json(new JObject { ["errors"] = new JObject { ["data"] = new JArray(missing) }, ["message"] = "Invalid session" }, 422));
    }

    var id = Guid.NewGuid().ToString("N");
    store.Save("omnidoc-sessions", Stamp(subject, new JObject { ["id"] = id, ["patient"] = body["patient"], ["context"] = body["context"], ["pdf_filename"] = body["pdf_filename"] }));
    return Task.FromResult(Json(new JObject { ["id"] = id, ["redirect_url"] = $"{Host(ctx)}/omnidoc/{id}" }));
}));
// ArtiQ quality control and interpretation: plain answers derived from the request (see Artiq.cs), each request kept
v2.MapPost("/artiq/quality-control", Task<IResult> (HttpContext ctx) => Authorized(ctx, (subject, body) =>
{
    store.Save("artiq-quality", Stamp(subject, body));
    return Task.FromResult(Json(Artiq.Quality(body)));
}));
v2.MapPost("/artiq/pft-report", Task<IResult> (HttpContext ctx) => Authorized(ctx, (subject, body) =>
{
    store.Save("artiq-interpretation", Stamp(subject, body));
    return Task.FromResult(Json(Artiq.Interpretation(body)));
}));

#endregion

// read back what was sent (stand-in only)
app.MapGet("/stub/{kind}", (string kind) => Json(new JArray(store.Received(kind))));

app.Run();
return;

#region Helpers

static IResult Json(JToken value, int status = 200) =>
    Results.Content(value.ToString(Formatting.None), "application/json", Encoding.UTF8, status);

static string Host(HttpContext ctx) => $"{ctx.Request.Scheme}://{ctx.Request.Host}";

static JToken Tok(JObject body, params string[] names) =>
    names.Select(n => body?.GetValue(n, StringComparison.OrdinalIgnoreCase)).FirstOrDefault(t => t != null && t.Type != JTokenType.Null);

static string Str(JObject body, params string[] names) => Tok(body, names)?.ToString();

static async Task<JObject> ReadBody(HttpContext ctx)
{
    using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
    var text = await reader.ReadToEndAsync();
    try
    {
        return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
    }
    catch (JsonException)
    {
        return null;
    }
}

static (string, string)? BasicCredentials(HttpContext ctx)
{
    var header = ctx.Request.Headers.Authorization.ToString();
    if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
    {
        return null;
    }

    var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header[6..].Trim())).Split(':', 2);
    return pair.Length == 2 ? (Uri.UnescapeDataString(pair[0]), Uri.UnescapeDataString(pair[1])) : null;
}

string Subject(HttpContext ctx)
{
    var header = ctx.Request.Headers.Authorization.ToString();
    return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? store.SubjectOf(header[7..].Trim()) : null;
}

async Task<IResult> Authorized(HttpContext ctx, Func<string, JObject, Task<IResult>> handler)
{
    var subject = Subject(ctx);
    if (subject == null)
    {
        return Json(new JObject { ["message"] = "Invalid or expired token" }, 401);
    }

    var body = await ReadBody(ctx);
    return body == null ? Json(new JObject { ["message"] = "Body is not JSON" }, 400) : await handler(subject, body);
}

IResult AuthorizedGet(HttpContext ctx, Func<string, IResult> handler)
{
    var subject = Subject(ctx);
    return subject == null ? Json(new JObject { ["message"] = "Invalid or expired token" }, 401) : handler(subject);
}

static JObject Stamp(string subject, JObject body)
{
    var copy = (JObject)body.DeepClone();
    copy["received_from"] = subject;
    copy["received_at"] = DateTime.UtcNow;
    return copy;
}

JObject SaveFeedback(string subject, JObject body)
{
    var text = Str(body, "text");
    var rating = body.GetValue("rating", StringComparison.OrdinalIgnoreCase);

    if (string.IsNullOrWhiteSpace(text))
    {
        return new JObject { ["saved"] = false, ["error"] = "Feedback text is empty" };
    }

    // ratings go from 1 to 5
    if (rating != null && ((int)rating < 1 || (int)rating > 5))
    {
        return new JObject { ["saved"] = false, ["error"] = "Rating must be between 1 and 5" };
    }

    store.Save("feedback", Stamp(subject, body));
    return new JObject { ["saved"] = true, ["error"] = null, ["count"] = store.Received("feedback").Count };
}

JObject AskSurvey(JObject body, bool snakeCase)
{
    var survey = store.Survey();
    var email = Str(body, "email");
    var surveyId = survey == null ? 0 : (int)survey["survey_id"];
    var available = survey != null && !string.IsNullOrEmpty(email) && !store.HasAnswered(email, surveyId);

    return new JObject
    {
        [snakeCase ? "survey_id" : "SurveyId"] = surveyId,
        [snakeCase ? "is_available" : "IsAvailable"] = available,
        [snakeCase ? "questions" : "Questions"] = available ? survey["questions"] : null
    };
}

JObject SaveSurvey(JObject body)
{
    var survey = store.Survey();
    var email = Str(body, "email");
    var answers = body.GetValue("answers", StringComparison.OrdinalIgnoreCase) as JArray;

    if (survey == null)
    {
        return new JObject { ["Accepted"] = false, ["Error"] = "No survey on offer" };
    }

    var surveyId = (int)survey["survey_id"];
    var questionIds = survey["questions"]!.Select(q => (int)q["Id"]).ToHashSet();

    if (string.IsNullOrEmpty(email) || answers == null || answers.Count == 0)
    {
        return new JObject { ["Accepted"] = false, ["Error"] = "email and answers are required" };
    }

    if (answers.Any(a => Tok(a as JObject, "question_id", "QuestionId") is not { Type: JTokenType.Integer } id || !questionIds.Contains((int)id)))
    {
        return new JObject { ["Accepted"] = false, ["Error"] = "Answer to a question not in the survey" };
    }

    if (store.HasAnswered(email, surveyId))
    {
        return new JObject { ["Accepted"] = false, ["Error"] = "Survey already answered" };
    }

    store.Save("survey-answers", new JObject { ["email"] = email, ["survey_id"] = surveyId, ["answers"] = answers });
    return new JObject { ["Accepted"] = true, ["Error"] = null };
}

JObject SaveAnalytics(string subject, JObject body)
{
    store.Save("analytics", Stamp(subject, body));
    return new JObject { ["is_received"] = true, ["Errors"] = "" };
}

string SaveActiveUser(string subject, JObject body)
{
    var email = Str(body, "email");
    if (string.IsNullOrWhiteSpace(email))
    {
        return "email is required";
    }

    store.Save("active-users", Stamp(subject, new JObject { ["email"] = email }));
    return null;
}

string SaveSwitch(string subject, JObject body)
{
    var version = body.GetValue("version", StringComparison.OrdinalIgnoreCase);
    if (version == null || version.Type != JTokenType.Integer)
    {
        return "version is required";
    }

    store.Save("version-switches", Stamp(subject, body));
    return null;
}

IResult DownloadFirmware(StringValues name) =>
    store.FindFirmware(name) is { } path ? Results.File(path, "application/octet-stream", Path.GetFileName(path)) : Results.NotFound();

IResult DownloadManual(StringValues device)
{
    var manual = store.Manuals(device).OrderBy(m => m.Language == "EN" ? 0 : 1).FirstOrDefault();
    return manual.File != null ? Results.File(manual.File, "application/octet-stream", Path.GetFileName(manual.File)) : Results.NotFound();
}

// firmware files are named <device words>_ver<digits>_<languages joined by ->_<brand>_<software>[@...]
static JObject FirmwareEntry(string fileName, bool snakeCase)
{
    var version = fileName;
    var device = "";
    var brand = " ";
    var versionSoftware = " ";
    var localization = new[] { "" };
    try
    {
        var head = Path.GetFileNameWithoutExtension(fileName.Split('@')[0]);
        var data = head.Split('_');
        localization = data[^3].Split('-');
        brand = data[^2];
        versionSoftware = data[^1];
        version = data.Single(s => s.StartsWith("ver"))[3..];
        version = version.Insert(version.Length - 1, ".");
        device = head[..(head.IndexOf("_ver", StringComparison.Ordinal))].Replace("_", " ");
        device = char.ToUpper(device[0]) + device[1..];
    }
    catch (Exception)
    {
        // names not in the pattern are listed by their file name only
    }

    return new JObject
    {
        [snakeCase ? "file_name" : "FileName"] = fileName,
        [snakeCase ? "version" : "Version"] = version,
        [snakeCase ? "device_name" : "DeviceName"] = device,
        [snakeCase ? "brand" : "Brand"] = brand[..1],
        [snakeCase ? "version_software" : "VersionSoftware"] = versionSoftware[..1],
        [snakeCase ? "localization" : "Localization"] = new JArray(localization)
    };
}

#endregion
