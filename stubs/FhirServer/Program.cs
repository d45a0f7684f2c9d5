// Stand-in FHIR server (not a real EHR): starts FhirStandInServer on 127.0.0.1.
// Settings: --port N (or env FHIR_STANDIN_PORT, default 8090), --client id:secret (repeatable),
// --athena-practice practiceId:dept1,dept2 (repeatable), --require-token.
namespace FhirServer;

public static class Program
{
    public static void Main(string[] args)
    {
        var options = new FhirStandInOptions { Port = int.TryParse(Environment.GetEnvironmentVariable("FHIR_STANDIN_PORT"), out var envPort) ? envPort : 8090 };
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--port": options.Port = int.Parse(args[++i]); break;
                case "--client":
                    var client = args[++i].Split(':', 2);
                    options.Clients[client[0]] = client.Length > 1 ? client[1] : null;
                    break;
                case "--athena-practice":
                    var practice = args[++i].Split(':', 2);
                    options.AthenaPractices[practice[0]] = practice.Length > 1 ? practice[1].Split(',').ToList() : new List<string>();
                    break;
                case "--require-token": options.RequireToken = true; break;
            }
        }

        using var server = new FhirStandInServer(options);
        server.Start();
        Console.WriteLine($"FHIR stand-in listening on {server.BaseUrl} (Ctrl+C to stop)");
        var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
        stop.Wait();
    }
}
