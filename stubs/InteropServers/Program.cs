// Stand-in for the interoperability servers DrataRa's services call (not the real services), on 127.0.0.1 only.
// Setting: Port (command line --Port N or environment INTEROPSERVERS_Port, default 5090).
// HL7 web API (/hl7), DDS (/dds) and Dortario (/dortario) store what they are sent and give it back: patients posted
// to them are the patients they list, results posted are kept and read back by GET. The second-opinion server
// (/secondopinion) records each session sent and answers a plain "pending" status with no diagnosis; it sells no
// licence (the licence check is the maker's web API, whose stand-in refuses).
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
builder.Configuration.AddEnvironmentVariables("INTEROPSERVERS_");
builder.WebHost.UseUrls($"http://127.0.0.1:{builder.Configuration.GetValue("Port", 5090)}");
builder.Logging.ClearProviders();
var app = builder.Build();

var lists = new ConcurrentDictionary<string, List<JsonNode>>();
List<JsonNode> List(string name) => lists.GetOrAdd(name, _ => new List<JsonNode>());
IResult Add(string name, JsonNode item) { lock (List(name)) List(name).Add(item); return Results.Ok(new JsonObject { ["success"] = true }); }
IResult All(string name) { lock (List(name)) return Results.Json(List(name)); }
string Token() => Guid.NewGuid().ToString("N");

// HL7 web API: bearer token, the patient to test (the last HL7 patient message posted), results
app.MapPost("/hl7/auth/token", () => Results.Json(new JsonObject { ["accessToken"] = Token() }));
app.MapPost("/hl7/patient", async (HttpRequest r) => Add("hl7patients", JsonValue.Create(await new StreamReader(r.Body).ReadToEndAsync())));
app.MapGet("/hl7/patient", () =>
{
    var patients = List("hl7patients");
    lock (patients) return patients.Count == 0
        ? Results.Json(new JsonObject { ["errorMessage"] = "No patient" })
        : Results.Json(new JsonObject { ["patient"] = patients[^1].DeepClone() });
});
app.MapPost("/hl7/results", (JsonNode body) => Add("hl7results", body));
app.MapGet("/hl7/results", () => All("hl7results"));

// DDS and Dortario: sign-in, patient list, results per patient
foreach (var server in new[] { "dds", "dortario" })
{
    app.MapPost($"/{server}/auth", () => Results.Json(new JsonObject { ["token"] = Token() }));
    app.MapGet($"/{server}/patients", () => All(server + "patients"));
    app.MapPost($"/{server}/patients", (JsonNode body) => Add(server + "patients", body));
    app.MapPost($"/{server}/results", (JsonNode body) => Add(server + "results", body));
    app.MapGet($"/{server}/results", () => All(server + "results"));
}

// second opinion: a session sent gets a request id; its status stays pending
app.MapPost("/secondopinion/sessions", (JsonNode body) =>
{
    var sent = List("secondopinion");
    int id;
    lock (sent) { sent.Add(body); id = sent.Count; }
    return Results.Json(new JsonObject { ["status"] = "success", ["pd_id"] = id.ToString() });
});
app.MapGet("/secondopinion/sessions/{id:int}", (int id) => Results.Json(Status(id)));
app.MapGet("/secondopinion/sessions", () =>
{
    var sent = List("secondopinion");
    lock (sent) return Results.Json(new JsonArray(Enumerable.Range(1, sent.Count).Select(i => (JsonNode)Status(i)).ToArray()));
});
static JsonObject Status(int id) => new() { ["id"] = id.ToString(), ["status"] = 1, ["diagnostic"] = "" };

app.Run();
