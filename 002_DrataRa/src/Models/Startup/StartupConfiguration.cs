/*
 * Holds database connection settings used at startup, with a flag for the network version.
 */
namespace DrataRa.Models.Startup;

public class StartupConfiguration
{
    public bool IsNetVersion { get; set; }
    public string DataBaseName { get; set; }
    public string Host { get; set; }
    public string Port { get; set; }
    public string UserName { get; set; }
    public string Password { get; set; }
    public bool AllowPublicKeyRetrieval { get; set; }
}
