/*
 * Drives the popup shown when the licence has expired. From it the user can leave, log out and
 * restart, or enter proxy settings and retry the connection. Proxy values come from the stored
 * JSON setting in the field initializer, are copied into editable properties by the constructor,
 * and are written back only after the proxy service accepts them. The first confirm switches the
 * form into proxy-settings mode; the second runs UpdateProxySettings, which closes the popup when
 * a health check passes and shuts the application down when it fails. Ctrl+Shift+O, delivered
 * through the CTRL_SHIFT_X_PRESSED subscription, triggers the same logout as LogoutCommand.
 */
using SyviVia.Enums;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DrataRa.Helpers.Services;
using DrataRa.Helpers.Utilities;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.Proxy;
using DrataRa.Services.Proxy.Dtos;
using DrataRa.Enums;

namespace DrataRa.ViewModels;

public class ExpiredLicenceViewModel : DesertViewModel
{
    private bool _isProxySettingsMode;
    private bool _isLoading;
    private bool _isProxyConnection;
    private bool _useProxy;
    private bool _useProxyUser;
    private string _proxyIpAddress;
    private string _proxyPort;
    private string _proxyUserName;
    private string _proxyUserPassword;
    private string _leftButtonText = AppResources4.ProxySettings;
    /// <summary>
    /// When the setting is null or empty, a new empty configuration is used instead. A stored JSON
    /// null, which Json.NET writes when ProxyConfiguration is serialized as null, deserializes to
    /// null, which is why the constructor checks for null.
    /// </summary>
    private ProxyConfiguration _proxyConfiguration = !string.IsNullOrEmpty(SettingService.GetString(SettingKey.Proxy_Settings, false)) ?
                                                        Newtonsoft.Json.JsonConvert.DeserializeObject<ProxyConfiguration>(SettingService.GetString(SettingKey.Proxy_Settings, false)) :
                                                        new();
    private bool _formActive = true;
    #region Ctor
    public ExpiredLicenceViewModel()
    {
        if (ProxyConfiguration is not null)
        {
            // UseProxy must be assigned before UseProxyUser, because the UseProxyUser setter
            // ignores any value while UseProxy is false.
            UseProxy = !string.IsNullOrEmpty(ProxyConfiguration.Host);
            UseProxyUser = !string.IsNullOrEmpty(ProxyConfiguration.UserName);
            ProxyIpAddress = ProxyConfiguration.Host ?? string.Empty;
            ProxyUserName = ProxyConfiguration.UserName ?? string.Empty;
            ProxyUserPassword = ProxyConfiguration.Password ?? string.Empty;
            // A missing port becomes an empty string, so the field shows no number.
            ProxyPort = ProxyConfiguration.Port != null ? ProxyConfiguration.Port.ToString() : string.Empty;
        }

        AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.CTRL_SHIFT_X_PRESSED, this);
    }
    #endregion

    #region Properties
    public bool IsProxySettingsMode
    {
        get => _isProxySettingsMode;
        set => ChangeProperty(ref _isProxySettingsMode, value);
    }

    public bool IsLoading
    {
        get => _isLoading;
        set => ChangeProperty(ref _isLoading, value);
    }

    public string LeftButtonText
    {
        get => _leftButtonText;
        set => ChangeProperty(ref _leftButtonText, value);
    }

    public ProxyConfiguration ProxyConfiguration
    {
        get => _proxyConfiguration;
        set { ChangeProperty(ref _proxyConfiguration, value); }
    }

    public bool IsProxyConnection
    {
        get => _isProxyConnection;
        set { ChangeProperty(ref _isProxyConnection, value); }
    }

    public bool UseProxy
    {
        get => _useProxy;
        set
        {
            // Clearing runs before _useProxy changes, so UseProxyUser still sees UseProxy as true
            // and its setter also clears the user name and password.
            if (!value)
            {
                ProxyIpAddress = string.Empty;
                ProxyPort = string.Empty;
                UseProxyUser = false;
            }
            ChangeProperty(ref _useProxy, value);
        }
    }

    public bool UseProxyUser
    {
        get => _useProxyUser;
        set
        {
            // Values are ignored while no proxy is used, so the user toggle cannot turn on without
            // the proxy toggle.
            if (!UseProxy)
                return;

            if (!value)
            {
                ProxyUserName = string.Empty;
                ProxyUserPassword = string.Empty;
            }

            ChangeProperty(ref _useProxyUser, value);
        }
    }

    public string ProxyIpAddress
    {
        get => _proxyIpAddress;
        set { ChangeProperty(ref _proxyIpAddress, value); }
    }

    public string ProxyPort
    {
        get => _proxyPort;
        set { ChangeProperty(ref _proxyPort, value); }
    }

    public string ProxyUserName
    {
        get => _proxyUserName;
        set { ChangeProperty(ref _proxyUserName, value); }
    }

    public string ProxyUserPassword
    {
        get => _proxyUserPassword;
        set { ChangeProperty(ref _proxyUserPassword, value); }
    }

    public bool FormActive
    {
        get => _formActive;
        set => ChangeProperty(ref _formActive, value);
    }

    /// <summary>
    /// Each read builds a new command instance around the handler.
    /// </summary>
    public SimpleCommand ConfirmCommand => new(ConfirmAsync);

    public SimpleCommand CancelCommand => new(Cancel);

    public SimpleCommand LogoutCommand => new(Logout);

    #endregion

    #region Methods

    private async Task UpdateProxySettings()
    {
        // Prevents a second run while one is still waiting on the service or the health check.
        if (IsLoading)
            return;

        IsLoading = true;
        FormActive = false;

        var proxyConfigurationDTO = default(ProxyConfigurationDTO);

        // When the proxy is off, the DTO stays null, and that null is what gets sent to the proxy
        // service.
        if (UseProxy)
        {
            int? port = null;
            if (!string.IsNullOrEmpty(ProxyPort))
            {
                // A non-numeric port such as "80a" stops the method without saving and re-enables
                // the form. An empty port is allowed and stays null, while "8080" becomes 8080.
                if (!int.TryParse(ProxyPort, out var parsedPort))
                {
                    FormActive = true;
                    IsLoading = false;
                    return;
                }
                port = parsedPort;
            }

            // An empty user name or password is stored as null rather than as an empty string.
            ProxyConfiguration = new(
                ProxyIpAddress,
                string.IsNullOrEmpty(ProxyUserName) ? null : ProxyUserName,
                string.IsNullOrEmpty(ProxyUserPassword) ? null : ProxyUserPassword,
                port);

            proxyConfigurationDTO = new ProxyConfigurationDTO(
                useProxy: UseProxy,
                useProxyUser: UseProxyUser,
                false,
                ipAddress: ProxyIpAddress,
                port: ProxyPort,
                userName: ProxyUserName,
                password: ProxyUserPassword);
        }
        else
        {
            ProxyConfiguration = null;
        }

        var _proxyService = DrataRaDependencyInjector.Instance.Resolve<ProxyService>();

        // Nothing is persisted unless the service reports success; on failure the form is unlocked
        // for another try.
        if (!await _proxyService.UpdateProxyConfiguration(proxyConfigurationDTO))
        {
            FormActive = true;
            IsLoading = false;
            return;
        }

        // Serialized only after the service call, so the stored setting matches what was accepted;
        // a null configuration is stored as JSON null.
        var serializedProxyConfiguration = JsonConvert.SerializeObject(ProxyConfiguration);
        SettingService.UpdateSetting(SettingKey.Proxy_Settings, true, serializedProxyConfiguration);

        var hasNetworkAndWebConnection = await DrataRaWebApiService.Instance.GetHealthCheckAsync();

        if (hasNetworkAndWebConnection)
        {
            PopupUtility.ClosePopup(false);
        }
        else
        {
            // If there is no working connection after the change, the application exits instead of
            // returning to the expired-licence form.
            Application.Current.Shutdown();
        }
    }

    private async Task ConfirmAsync()
    {
        if (IsProxySettingsMode)
        {
            await UpdateProxySettings();
            return;
        }

        // The first confirm only reveals the proxy fields and relabels the left button; the
        // settings are applied on the next confirm.
        IsProxySettingsMode = true;
        LeftButtonText = AppResources.Modify;
    }

    private void Cancel()
    {
        // Closing the popup and then shutting down means cancel always ends the application.
        PopupUtility.ClosePopup(false);
        Application.Current.Shutdown();
    }

    private async Task Logout()
    {
        // Settings are reset to the logout defaults before the restart, so the restarted
        // application starts from them.
        await SettingService.ResetSettingToDefaultForMyValneviaLogoutAsync();
        await ApplicationUtility.Restart();
    }
    #endregion

    #region IApplicationEventResponder
    public override void OnEventChanged(DesertEvent appEvent, object parameter)
    {
        base.OnEventChanged(appEvent, parameter);
        if (appEvent == DesertEvent.CTRL_SHIFT_X_PRESSED)
        {
            // The parameter is cast to KeyEventArgs directly, so this event must carry one. The
            // key must be O, with Control and Shift both held when the event is handled.
            if ((((KeyEventArgs)parameter).Key == Key.O) &&
                ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) && ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift))
            {
                // Logout is queued on the UI dispatcher rather than awaited, so this handler
                // returns before logout runs.
                Application.Current.Dispatcher.BeginInvoke(Logout);
            }
        }
    }
    #endregion
}
