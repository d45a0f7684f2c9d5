// Stand-in for the interoperability servers DrataRa's services call (not the real services), on 127.0.0.1 only.
// Settings (command line --Name value, or environment INTEROPSERVERS_Name): Port (default 5090), DataFolder (default
// ./interop-data): what it is sent is kept there as <list>.json and read back after a restart; users.json there
// ([{"server":"hl7|dds|dortario","username":..,"password":..}]) names who may sign in (a server with none takes any name).
// HL7 web API (/hl7), DDS (/dds) and Dortario (/dortario) store what they are sent and give it back: the hospital side
// posts patients, the program reads them and posts results, which are kept and searched by patient.
// The second-opinion server (/secondopinion) computes nothing real: its answer is a plain text built from the session
// sent (FEV1/FVC of the best pre values). It sells no licence (that check is the maker's web API, whose stand-in refuses).
// HL7 over TCP (/hl7socket): the program is the TCP listener; this stand-in plays the hospital's side of it (see Hl7Socket).
using System.Globalization;
using System.Text.Json.Nodes;
using InteropServers;

var builder = WebApplication.CreateBuilder(args);
builder.Configuration.AddEnvironmentVariables("INTEROPSERVERS_");
builder.WebHost.UseUrls($"http://127.0.0.1:{builder.Configuration.GetValue("Port", 5090)}");
builder.Logging.ClearProviders();
var store = new Store(builder.Configuration["DataFolder"] ?? Path.Combine(Directory.GetCurrentDirectory(), "interop-data"));
var socket = new Hl7Socket(store);
var app = builder.Build();

IResult Ok(JsonNode body) => Results.Json(body);
IResult Unauthorized() => Results.Json(new JsonObject { ["errorMessage"] = "Invalid or missing token" }, statusCode: 401);
static bool Has(string text, string part) => string.IsNullOrEmpty(part) || (text ?? "").Contains(part, StringComparison.OrdinalIgnoreCase);

// HL7 web API (HL7WebApiService): sign-in, the patient to test (the last HL7 patient message the hospital posted), results.
// A token is asked for only when users.json names HL7 users (the program signs in only when it has credentials).
bool Hl7Allowed(HttpRequest r) => !store.HasUsers("hl7") || store.IsToken("hl7", r.Headers.Authorization);
app.MapPost("/hl7/auth/token", (JsonObject body) =>
    store.IsUser("hl7", (string)body["username"], (string)body["password"])
        ? Ok(new JsonObject { ["access_token"] = store.IssueToken("hl7") })
        : Results.Json(new JsonObject { ["errorMessage"] = "Wrong username or password" }, statusCode: 401));
app.MapPost("/hl7/patient", async (HttpRequest r) =>
{
    var hl7 = await new StreamReader(r.Body).ReadToEndAsync();
    if (Hl7Text.Field(hl7, "PID", 3) is not { Length: > 0 } id)
    {
        return Results.BadRequest(new JsonObject { ["errorMessage"] = "No PID segment with a patient id" });
    }

    store.Put("hl7-patients", new JsonObject { ["id"] = id, ["name"] = Hl7Text.Field(hl7, "PID", 5, whole: true), ["patient"] = hl7, ["received"] = DateTime.UtcNow });
    return Ok(new JsonObject { ["saved"] = true, ["id"] = id });
});
app.MapGet("/hl7/patient", (HttpRequest r, string id) =>
{
    if (!Hl7Allowed(r)) return Unauthorized();
    var found = store.Find("hl7-patients", p => id == null || (string)p["id"] == id).OrderBy(p => (DateTime)p.Item["received"]).LastOrDefault().Item;
    return Ok(found == null ? new JsonObject { ["errorMessage"] = "No patient to test" } : new JsonObject { ["patient"] = (string)found["patient"] });
});
app.MapGet("/hl7/patients", (string search) => Ok(new JsonArray(store.Find("hl7-patients", p => Has((string)p["id"], search) || Has((string)p["name"], search)).Select(p => (JsonNode)p.Item).ToArray())));
app.MapPost("/hl7/results", (HttpRequest r, JsonObject body) =>
{
    if (!Hl7Allowed(r)) return Unauthorized();
    var hl7 = (string)body["results"]?["hl7"];
    if (string.IsNullOrWhiteSpace(hl7))
    {
        return Ok(new JsonObject { ["saved"] = false, ["errorMessage"] = "results.hl7 is required" });
    }

    store.Put("hl7-results", new JsonObject { ["patientId"] = Hl7Text.Field(hl7, "PID", 3), ["hl7"] = hl7, ["pdf"] = (string)body["results"]["pdf"], ["received"] = DateTime.UtcNow });
    return Ok(new JsonObject { ["saved"] = true });
});
app.MapGet("/hl7/results", (string patientId) => Ok(new JsonArray(store.Find("hl7-results", x => patientId == null || (string)x["patientId"] == patientId).Select(x => (JsonNode)x.Item).ToArray())));

// DDS and Dortario (InteroperabilityHttpClient): sign-in, the patient list, spirometry results per patient.
// The program's calls (GET patients, POST results) need the token /auth gave; the hospital side posts patients and reads results.
foreach (var server in new[] { "dds", "dortario" })
{
    app.MapPost($"/{server}/auth", (JsonObject body) => store.IsUser(server, (string)body["username"], (string)body["password"])
        ? Ok(new JsonObject { ["token"] = store.IssueToken(server) })
        : Results.Json(new JsonObject { ["error"] = "Wrong username or password" }, statusCode: 401));
    app.MapPost($"/{server}/patients", (JsonNode body) =>
    {
        var patients = body as JsonArray ?? new JsonArray(body.DeepClone());
        if (patients.Any(p => string.IsNullOrEmpty((string)p?["InteroperabilityId"])))
        {
            return Results.BadRequest(new JsonObject { ["error"] = "Each patient needs an InteroperabilityId" });
        }

        foreach (var p in patients)
        {
            store.Put(server + "-patients", (JsonObject)p.DeepClone(), "InteroperabilityId");
        }

        return Ok(new JsonObject { ["saved"] = patients.Count });
    });
    app.MapGet($"/{server}/patients", (HttpRequest r, string search) => !store.IsToken(server, r.Headers.Authorization) ? Unauthorized()
        : Ok(new JsonArray(store.Find(server + "-patients", p => new[] { "InteroperabilityId", "Code", "FirstName", "LastName" }.Any(k => Has((string)p[k], search)))
            .Select(p => (JsonNode)p.Item).ToArray())));
    app.MapPost($"/{server}/results", (HttpRequest r, JsonObject body) =>
    {
        if (!store.IsToken(server, r.Headers.Authorization)) return Unauthorized();
        if (string.IsNullOrEmpty((string)body["patientId"])) return Results.BadRequest(new JsonObject { ["error"] = "patientId is required" });
        body["received"] = DateTime.UtcNow;
        store.Put(server + "-results", body);
        return Ok(new JsonObject { ["saved"] = true });
    });
    app.MapGet($"/{server}/results", (string patientId) =>
        Ok(new JsonArray(store.Find(server + "-results", x => patientId == null || (string)x["patientId"] == patientId).Select(x => (JsonNode)x.Item).ToArray())));
}

// second opinion: a session sent gets a request id (pd_id) and is answered at once (status Treated = 4 of
// SecondOpinionRequestStatus) with a plain text built from its best pre values; GET lists the answers changed since last_request.
app.MapPost("/secondopinion/sessions", (JsonObject body) =>
{
    var index = store.Put("secondopinion", new JsonObject
    {
        ["request"] = body.DeepClone(), ["status"] = 4, ["diagnostic"] = SecondOpinion.Diagnostic(body), ["changed"] = DateTime.UtcNow
    });
    return Ok(new JsonObject { ["status"] = "success", ["pd_id"] = (index + 1).ToString() });
});
app.MapGet("/secondopinion/sessions/{id:int}", (int id) =>
    store.Find("secondopinion").FirstOrDefault(x => x.Index == id - 1).Item is { } found ? Ok(SecondOpinion.Status(id, found)) : Results.NotFound());
app.MapGet("/secondopinion/sessions", (string last_request) =>
{
    var since = DateTime.TryParse(last_request, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var d) ? d : DateTime.MinValue;
    return Ok(new JsonArray(store.Find("secondopinion", x => (DateTime)x["changed"] >= since).Select(x => (JsonNode)SecondOpinion.Status(x.Index + 1, x.Item)).ToArray()));
});

// HL7 over TCP: connect to the program's listener, send it HL7 patient messages, keep what it writes back
app.MapPost("/hl7socket/send", async (HttpRequest r, string host, int? port) =>
{
    var hl7 = await new StreamReader(r.Body).ReadToEndAsync();
    var peer = $"{host ?? app.Configuration["Hl7SocketHost"] ?? "127.0.0.1"}:{port ?? app.Configuration.GetValue("Hl7SocketPort", 1024)}";
    try
    {
        await socket.SendAsync(peer, hl7);
        return Ok(new JsonObject { ["sent"] = hl7.Length, ["peer"] = peer });
    }
    catch (Exception e) when (e is System.Net.Sockets.SocketException or IOException)
    {
        return Results.Json(new JsonObject { ["error"] = e.Message, ["peer"] = peer }, statusCode: 502);
    }
});
app.MapGet("/hl7socket/received", (string peer, string patientId) =>
    Ok(new JsonArray(store.Find("hl7socket-received", x => (peer == null || (string)x["peer"] == peer) && (patientId == null || Has((string)x["hl7"], "|" + patientId)))
        .Select(x => (JsonNode)x.Item).ToArray())));
app.MapDelete("/hl7socket", (string peer) => Ok(new JsonObject { ["closed"] = socket.Close(peer) }));

app.Run();

static class Hl7Text
{
    /// <summary>Field <paramref name="index"/> of the first <paramref name="segment"/> segment: its first non-empty component (a PID id is ^^^^ID), or all (spaced).</summary>
    public static string Field(string hl7, string segment, int index, bool whole = false) =>
        hl7?.Split('\r', '\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(segment + "|"))?.Split('|') is { } fields && fields.Length > index
            ? whole ? fields[index].Replace('^', ' ').Trim() : fields[index].Split('^').FirstOrDefault(c => c.Length > 0) ?? "" : null;
}

static class SecondOpinion
{
    public static JsonObject Status(int id, JsonObject stored) =>
        new() { ["id"] = id.ToString(), ["status"] = (int)stored["status"], ["diagnostic"] = (string)stored["diagnostic"] };

    /// <summary>Plain stand-in text, not a clinical reading: FEV1/FVC of the best pre values against 0.70.</summary>
    public static string Diagnostic(JsonObject body)
    {
        var pre = (body["session"] ?? body)["bestValues"]?["PRE"];
        double Value(string name) => pre?[name] is JsonValue v && v.TryGetValue(out double d) ? d : 0;
        var fev1 = Value("FEV1");
        var fvc = Value("FVC");
        if (fev1 <= 0 || fvc <= 0)
        {
            return "No best pre FEV1 and FVC in the session sent.";
        }

        var ratio = fev1 / fvc;
        return string.Format(CultureInfo.InvariantCulture, "FEV1 {0:0.00} L, FVC {1:0.00} L, FEV1/FVC {2:0.00}: {3}.", fev1, fvc, ratio,
            ratio < 0.7 ? "ratio below 0.70, obstruction to be confirmed" : "ratio not below 0.70");
    }
}
