// Stand-in for the hospital's side of HL7 over TCP (not a real hospital system). The program's HL7 "web socket"
// patient list (ValneviaHL7WebSocketPatientUnitOfWork) is a plain TCP listener: the hospital connects, writes HL7
// patient messages (a PID segment ends a message) and reads back on the same connection the HL7 results (with the PDF
// segment) the program writes. This class keeps one connection per "host:port", writes what it is given and stores
// all that comes back, one entry per read, in the list hl7socket-received.
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

namespace InteropServers;

public class Hl7Socket(Store store)
{
    private readonly ConcurrentDictionary<string, TcpClient> _clients = new();

    public async Task SendAsync(string peer, string hl7)
    {
        if (!_clients.TryGetValue(peer, out var client) || !client.Connected)
        {
            var parts = peer.Split(':');
            client = new TcpClient();
            await client.ConnectAsync(parts[0], int.Parse(parts[1]));
            _clients[peer] = client;
            _ = Task.Run(() => ReadAsync(peer, client));
        }

        await client.GetStream().WriteAsync(Encoding.UTF8.GetBytes(hl7));
        store.Put("hl7socket-sent", new JsonObject { ["peer"] = peer, ["hl7"] = hl7, ["at"] = DateTime.UtcNow });
    }

    private async Task ReadAsync(string peer, TcpClient client)
    {
        var buffer = new byte[8192];
        var decoder = Encoding.UTF8.GetDecoder();
        try
        {
            int read;
            while ((read = await client.GetStream().ReadAsync(buffer)) > 0)
            {
                var chars = new char[decoder.GetCharCount(buffer, 0, read)];
                decoder.GetChars(buffer, 0, read, chars, 0);
                store.Put("hl7socket-received", new JsonObject { ["peer"] = peer, ["hl7"] = new string(chars), ["at"] = DateTime.UtcNow });
            }
        }
        catch (Exception e) when (e is IOException or ObjectDisposedException)
        {
        }
        finally
        {
            _clients.TryRemove(new KeyValuePair<string, TcpClient>(peer, client));
            client.Dispose();
        }
    }

    public bool Close(string peer)
    {
        if (peer == null || !_clients.TryRemove(peer, out var client)) return false;
        client.Dispose();
        return true;
    }
}
