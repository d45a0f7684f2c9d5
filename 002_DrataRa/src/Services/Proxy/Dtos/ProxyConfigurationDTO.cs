// The proxy form as the settings and expired-licence screens send it to ProxyService.
namespace DrataRa.Services.Proxy.Dtos;

/// <summary>
/// Values as typed in the form; nothing is checked here. Port stays text, which ProxyService parses
/// and rejects when it is not a number.
/// </summary>
public class ProxyConfigurationDTO
{
    /// <summary>
    /// Positional constructor only, so every field must be supplied; the properties cannot change
    /// afterwards.
    /// </summary>
    public ProxyConfigurationDTO(bool useProxy, bool useProxyUser, bool saveConfiguration, string ipAddress, string port, string userName, string password)
    {
        UseProxy = useProxy;
        UseProxyUser = useProxyUser;
        SaveConfiguration = saveConfiguration;
        IpAddress = ipAddress;
        Port = port;
        UserName = userName;
        Password = password;
    }

    public bool UseProxy { get; }
    public bool UseProxyUser { get; }
    /// <summary>
    /// When true, ProxyService also stores the proxy in the Proxy_Settings setting.
    /// </summary>
    public bool SaveConfiguration { get; }
    public string IpAddress { get; }
    public string Port { get; }
    public string UserName { get; }
    public string Password { get; }
}
