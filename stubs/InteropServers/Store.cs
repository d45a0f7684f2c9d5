// Stand-in for the interoperability servers (not the real services): what they are sent, kept in memory and in
// <DataFolder>/<list>.json, plus the users who may sign in (<DataFolder>/users.json) and the tokens issued.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace InteropServers;

public class Store
{
    private readonly object _lock = new();
    private readonly Dictionary<string, JsonArray> _lists = new();
    private readonly Dictionary<string, string> _tokens = new();

    public Store(string folder)
    {
        Folder = Path.GetFullPath(folder);
        Directory.CreateDirectory(Folder);
    }

    public string Folder { get; }

    private JsonArray List(string name)
    {
        if (!_lists.TryGetValue(name, out var list))
        {
            var path = Path.Combine(Folder, name + ".json");
            list = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) as JsonArray ?? new JsonArray() : new JsonArray();
            _lists[name] = list;
        }

        return list;
    }

    private void Write(string name) =>
        File.WriteAllText(Path.Combine(Folder, name + ".json"), List(name).ToJsonString(new JsonSerializerOptions { WriteIndented = true }));

    /// <summary>Appends an item, or replaces the stored one whose <paramref name="key"/> field is the same; gives its index.</summary>
    public int Put(string name, JsonObject item, string key = null)
    {
        lock (_lock)
        {
            var list = List(name);
            var id = key == null ? null : item[key]?.ToString();
            var index = id == null ? -1 : list.Select((n, i) => (n, i)).FirstOrDefault(p => p.n?[key]?.ToString() == id, (null, -1)).Item2;
            if (index >= 0)
            {
                list[index] = item;
            }
            else
            {
                list.Add(item);
                index = list.Count - 1;
            }

            Write(name);
            return index;
        }
    }

    /// <summary>Changes the stored item at <paramref name="index"/> in place and saves the list.</summary>
    public void Update(string name, int index, Action<JsonObject> change)
    {
        lock (_lock)
        {
            change((JsonObject)List(name)[index]);
            Write(name);
        }
    }

    /// <summary>Copies of the stored items that pass <paramref name="filter"/>, each with its index.</summary>
    public List<(int Index, JsonObject Item)> Find(string name, Func<JsonObject, bool> filter = null)
    {
        lock (_lock)
        {
            return List(name).Select((n, i) => (i, (JsonObject)n.DeepClone())).Where(p => filter == null || filter(p.Item2)).ToList();
        }
    }

    /// <summary>A server's users are the entries of users.json with its name; a server with none takes any user name.</summary>
    public bool IsUser(string server, string username, string password)
    {
        if (string.IsNullOrEmpty(username))
        {
            return false;
        }

        var path = Path.Combine(Folder, "users.json");
        var users = (File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) as JsonArray : null)?
            .Where(u => (string)u?["server"] == server).ToList() ?? [];
        return users.Count == 0 || users.Any(u => (string)u["username"] == username && (string)u["password"] == password);
    }

    public bool HasUsers(string server) => File.Exists(Path.Combine(Folder, "users.json"))
        && (JsonNode.Parse(File.ReadAllText(Path.Combine(Folder, "users.json"))) as JsonArray)?.Any(u => (string)u?["server"] == server) == true;

    public string IssueToken(string server)
    {
        var token = Guid.NewGuid().ToString("N");
        lock (_lock) _tokens[token] = server;
        return token;
    }

    public bool IsToken(string server, string authorization)
    {
        if (authorization == null || !authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        lock (_lock) return _tokens.TryGetValue(authorization[7..].Trim(), out var owner) && owner == server;
    }
}
