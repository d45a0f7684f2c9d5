/*
 * Holds the activation window's state: the code and offline choices, read by whoever subscribes to
 * OnClosingView once the window has closed, and the proxy fields. The constructor fills the proxy
 * fields from the stored Proxy_Settings JSON. UpdateProxySettings sends the typed values to
 * ProxyService and writes them back to that same setting only when the service accepts them, so
 * the next window opens with them.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SyviVia.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Services.Proxy;
using DrataRa.Services.Proxy.Dtos;

namespace DrataRa.ViewModels.Activation
{
    /// <summary>
    /// The activation window's choices: insert an activation code or activate offline. Either choice closes the
    /// window without activating; ActivationManager then opens the matching window, which alone can activate.
    /// The window also holds the proxy settings (ProxyConfigurationUserControl), needed to reach the activation site.
    /// </summary>
    internal class ActivationViewModel : DesertViewModel
    {
        /// <summary>
        /// Each stays false unless its command ran; CloseCommand closes with both false, which
        /// tells the caller that no choice was made.
        /// </summary>
        private bool _needToInsertCode;
        private bool _needToActivateOffline;

        private bool _useProxy;
        private bool _useProxyUser;
        private string _proxyIpAddress = string.Empty;
        private string _proxyPort = string.Empty;
        private string _proxyUserName = string.Empty;
        private string _proxyUserPassword = string.Empty;

        public ActivationViewModel(bool isFirstUser, bool isLogAgainUser)
        {
            var storedProxy = SettingService.GetString(SettingKey.Proxy_Settings, false);
            // An empty setting leaves every proxy field at its default. A stored JSON null, which
            // UpdateProxySettings writes when UseProxy is off, deserializes to null and has the
            // same effect.
            var proxy = string.IsNullOrEmpty(storedProxy) ? null : JsonConvert.DeserializeObject<ProxyConfiguration>(storedProxy);
            if (proxy is not null)
            {
                // The checkboxes are not stored but rebuilt from what is present. A stored user
                // name therefore turns UseProxyUser on, whatever the box showed when the proxy was
                // saved.
                UseProxy = !string.IsNullOrEmpty(proxy.Host);
                UseProxyUser = !string.IsNullOrEmpty(proxy.UserName);
                ProxyIpAddress = proxy.Host ?? string.Empty;
                ProxyUserName = proxy.UserName ?? string.Empty;
                ProxyUserPassword = proxy.Password ?? string.Empty;
                // A port of 8080 comes back as "8080"; a missing port comes back as an empty box.
                ProxyPort = proxy.Port?.ToString() ?? string.Empty;
            }
        }

        public event Action<bool> OnClosingView;

        public bool NeedToInsertCode
        {
            get => _needToInsertCode;
            private set => ChangeProperty(ref _needToInsertCode, value);
        }

        public bool NeedToActivateOffline
        {
            get => _needToActivateOffline;
            private set => ChangeProperty(ref _needToActivateOffline, value);
        }

        public SimpleCommand InsertCodeCommand => new(() =>
        {
            NeedToInsertCode = true;
            OnClosingView?.Invoke(false);
        });

        public SimpleCommand OfflineActivationCommand => new(() =>
        {
            NeedToActivateOffline = true;
            OnClosingView?.Invoke(false);
        });

        public SimpleCommand CloseCommand => new(() => OnClosingView?.Invoke(false));

        public bool UseProxy { get => _useProxy; set => ChangeProperty(ref _useProxy, value); }
        public bool UseProxyUser { get => _useProxyUser; set => ChangeProperty(ref _useProxyUser, value); }
        public string ProxyIpAddress { get => _proxyIpAddress; set => ChangeProperty(ref _proxyIpAddress, value); }
        public string ProxyPort { get => _proxyPort; set => ChangeProperty(ref _proxyPort, value); }
        public string ProxyUserName { get => _proxyUserName; set => ChangeProperty(ref _proxyUserName, value); }
        public string ProxyUserPassword { get => _proxyUserPassword; set => ChangeProperty(ref _proxyUserPassword, value); }

        public SimpleCommand UpdateProxyCommand => new(UpdateProxySettings);

        /// <summary>Applies the proxy typed in the window and, once the proxy service accepts it, stores it.</summary>
        private async Task UpdateProxySettings()
        {
            // Both stay null when UseProxy is off, so the service receives null and the setting is
            // overwritten with the JSON null.
            ProxyConfiguration proxy = null;
            ProxyConfigurationDTO proxyDto = null;
            if (UseProxy)
            {
                // Empty text becomes null, which the constructor reads back as an empty box;
                // int.Parse expects the port box to hold a whole number.
                proxy = new ProxyConfiguration(ProxyIpAddress,
                    string.IsNullOrEmpty(ProxyUserName) ? null : ProxyUserName,
                    string.IsNullOrEmpty(ProxyUserPassword) ? null : ProxyUserPassword,
                    string.IsNullOrEmpty(ProxyPort) ? null : int.Parse(ProxyPort));
                // The DTO keeps the raw strings and both checkbox values, which the stored
                // configuration does not.
                proxyDto = new ProxyConfigurationDTO(UseProxy, UseProxyUser, false, ProxyIpAddress, ProxyPort, ProxyUserName, ProxyUserPassword);
            }

            // On a false result nothing is stored and the window keeps the typed values.
            if (await DrataRaDependencyInjector.Instance.Resolve<ProxyService>().UpdateProxyConfiguration(proxyDto))
                SettingService.UpdateSetting(SettingKey.Proxy_Settings, true, JsonConvert.SerializeObject(proxy));
        }
    }
}
