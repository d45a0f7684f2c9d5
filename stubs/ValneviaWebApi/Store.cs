// Stand-in for the maker's web API (not the real service): the data it holds and what it is sent.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ValneviaWebApi;

/// <summary>
/// The stand-in's own folder: users.json and clients.json (who may sign in), surveys.json, firmware/&lt;device pid&gt;/,
/// manuals/&lt;device&gt;/&lt;language&gt;/, version/ (latest setup), configuration/; what it is sent is
/// kept in memory and appended to received/&lt;kind&gt;.json.
/// </summary>
public class Store
{
    private readonly object _lock = new();
    private readonly Dictionary<string, List<JObject>> _received = new();
    private readonly Dictionary<string, string> _tokens = new();
    private readonly Dictionary<string, string> _refreshTokens = new();

    public Store(string folder)
    {
        Folder = Path.GetFullPath(folder);
        Directory.CreateDirectory(Folder);
    }

    public string Folder { get; }

    public string PathOf(params string[] parts) => Path.Combine([Folder, .. parts]);

    private JArray ReadArray(string file)
    {
        var path = PathOf(file);
        return File.Exists(path) ? JArray.Parse(File.ReadAllText(path)) : new JArray();
    }

    private static bool Matches(JToken entry, string idName, string id, string secretName, string secret) =>
        (string)entry[idName] == id && (string)entry[secretName] == secret && !string.IsNullOrEmpty(id);

    public bool IsUser(string username, string password) =>
        ReadArray("users.json").Any(u => Matches(u, "username", username, "password", password));

    public bool IsClient(string clientId, string clientSecret) =>
        ReadArray("clients.json").Any(c => Matches(c, "client_id", clientId, "client_secret", clientSecret));

    /// <summary>
    /// Issues an access token (and a refresh token) for the signed-in user or client
    /// </summary>
    public (string Access, string Refresh) IssueTokens(string subject)
    {
        var access = Guid.NewGuid().ToString("N");
        var refresh = Guid.NewGuid().ToString("N");
        lock (_lock)
        {
            _tokens[access] = subject;
            _refreshTokens[refresh] = subject;
        }

        return (access, refresh);
    }

    public string SubjectOf(string accessToken)
    {
        lock (_lock)
        {
            return accessToken != null && _tokens.TryGetValue(accessToken, out var subject) ? subject : null;
        }
    }

    /// <summary>
    /// Forgets a refresh token and the access tokens of its subject
    /// </summary>
    public bool DeleteRefreshToken(string refreshToken)
    {
        lock (_lock)
        {
            if (refreshToken == null || !_refreshTokens.Remove(refreshToken, out var subject))
            {
                return false;
            }

            foreach (var key in _tokens.Where(t => t.Value == subject).Select(t => t.Key).ToList())
            {
                _tokens.Remove(key);
            }

            return true;
        }
    }

    public void Save(string kind, JObject item)
    {
        lock (_lock)
        {
            if (!_received.TryGetValue(kind, out var list))
            {
                _received[kind] = list = new List<JObject>();
            }

            list.Add(item);
            Directory.CreateDirectory(PathOf("received"));
            File.WriteAllText(PathOf("received", kind + ".json"), JsonConvert.SerializeObject(list, Formatting.Indented));
        }
    }

    public List<JObject> Received(string kind)
    {
        lock (_lock)
        {
            return _received.TryGetValue(kind, out var list) ? list.ToList() : new List<JObject>();
        }
    }

    /// <summary>
    /// The survey on offer: surveys.json holds { "survey_id": n, "questions": [ { "Id", "SurveyType", "Question", "IsMandatory", "Choices" } ] }
    /// </summary>
    public JObject Survey()
    {
        var path = PathOf("surveys.json");
        return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : null;
    }

    public bool HasAnswered(string email, int surveyId) =>
        Received("survey-answers").Any(a => (string)a["email"] == email && (int)a["survey_id"] == surveyId);

    /// <summary>
    /// Firmware files offered for a device PID (hexadecimal), folder firmware/&lt;pid&gt;/
    /// </summary>
    public IEnumerable<string> FirmwareFiles(string devicePidHex)
    {
        if (string.IsNullOrEmpty(devicePidHex) || devicePidHex.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || devicePidHex.Contains(".."))
        {
            return [];
        }

        var folder = PathOf("firmware", devicePidHex);
        return Directory.Exists(folder) ? Directory.GetFiles(folder).Select(Path.GetFileName).Order() : [];
    }

    public string FindFirmware(string name)
    {
        if (!IsPlainName(name) || !Directory.Exists(PathOf("firmware")))
        {
            return null;
        }

        return Directory.GetFiles(PathOf("firmware"), name, SearchOption.AllDirectories).FirstOrDefault();
    }

    /// <summary>
    /// Manuals of a device, folder manuals/&lt;device&gt;/&lt;language&gt;/&lt;file&gt;: (key, language, file)
    /// </summary>
    public IEnumerable<(string Key, string Language, string File)> Manuals(string device)
    {
        if (!IsPlainName(device) || !Directory.Exists(PathOf("manuals", device)))
        {
            return [];
        }

        return Directory.GetDirectories(PathOf("manuals", device)).OrderBy(d => d)
            .SelectMany(languageFolder => Directory.GetFiles(languageFolder).Order().Select(file =>
                ($"{device}~{Path.GetFileName(languageFolder)}~{Path.GetFileName(file)}", Path.GetFileName(languageFolder), file)));
    }

    public string FindManualByKey(string key)
    {
        var parts = (key ?? "").Split('~');
        if (parts.Length != 3 || !parts.All(IsPlainName))
        {
            return null;
        }

        var path = PathOf("manuals", parts[0], parts[1], parts[2]);
        return File.Exists(path) ? path : null;
    }

    /// <summary>
    /// The latest setup: the one file in version/, named &lt;anything&gt;-&lt;version&gt;.&lt;ext&gt;
    /// </summary>
    public (string Version, string File)? LatestSetup()
    {
        var folder = PathOf("version");
        var file = Directory.Exists(folder) ? Directory.GetFiles(folder).Order().LastOrDefault() : null;
        if (file == null)
        {
            return null;
        }

        var name = Path.GetFileNameWithoutExtension(file);
        return (name[(name.LastIndexOf('-') + 1)..], file);
    }

    public static bool IsPlainName(string name) =>
        !string.IsNullOrEmpty(name) && name != "." && name != ".." && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
        && !name.Contains('/') && !name.Contains('\\');
}
