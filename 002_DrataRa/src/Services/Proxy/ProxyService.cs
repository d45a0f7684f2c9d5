// Puts the user's proxy in force for the program's web calls (HttpClient.DefaultProxy), and stores it when asked.
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using SyviVia.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Services.Proxy.Dtos;
using SeltaVel;

namespace DrataRa.Services.Proxy;

public class ProxyService
{
    /// <summary>No configuration, or one without proxy, goes back to the system proxy. False when the address or port can't be used.</summary>
    public Task<bool> UpdateProxyConfiguration(ProxyConfigurationDTO configuration)
    {
        ProxyConfiguration stored = null;
        try
        {
            if (configuration?.UseProxy == true)
            {
                var port = string.IsNullOrWhiteSpace(configuration.Port) ? (int?)null : int.Parse(configuration.Port);
                var proxy = new WebProxy(port.HasValue ? $"{configuration.IpAddress}:{port}" : configuration.IpAddress);
                if (configuration.UseProxyUser)
                {
                    proxy.Credentials = new NetworkCredential(configuration.UserName, configuration.Password);
                }
                HttpClient.DefaultProxy = proxy;
                stored = new ProxyConfiguration(configuration.IpAddress, configuration.UseProxyUser ? configuration.UserName : null,
                                                configuration.UseProxyUser ? configuration.Password : null, port);
            }
            else
            {
                HttpClient.DefaultProxy = WebRequest.GetSystemWebProxy();
            }
        }
        catch (Exception e) when (e is FormatException or UriFormatException or OverflowException or ArgumentException)
        {
            ValneviaLogger.WriteErrorLog(e.Message);
            return Task.FromResult(false);
        }

        if (configuration?.SaveConfiguration == true)
        {
            SettingService.UpdateSetting(SettingKey.Proxy_Settings, true, stored == null ? "" : JsonConvert.SerializeObject(stored));
        }
        return Task.FromResult(true);
    }
}
