// The proxy the user set, as stored in the proxy setting (JSON).
namespace DrataRa.Services.Proxy;

public class ProxyConfiguration
{
    public ProxyConfiguration() { }

    public ProxyConfiguration(string host, string userName, string password, int? port)
    {
        Host = host;
        UserName = userName;
        Password = password;
        Port = port;
    }

    public string Host { get; set; }
    public string UserName { get; set; }
    public string Password { get; set; }
    public int? Port { get; set; }
}
