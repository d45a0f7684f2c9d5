/*
 * Backs a form that collects MySQL connection settings, checks them, tests the connection and
 * stores them in the single StartupSettings row. It also offers a database dump to a file and a
 * switch back to the local version. Each attempt copies the form fields into _startupConfig
 * through GetConnectionSettingsFromForm. IsConfigurationAllFieldsValid then checks that snapshot,
 * and StartupConfigurationService validates it and sets it as the active configuration.
 * ConnectToMySql then opens a StartupDbContext and, if it can connect, saves the snapshot with
 * SaveMySqlStartupInfo. CallFromStartup decides which message box is used for failures in
 * TryToConnectToDb and ConnectToMySql, and whether success raises OnClosingView.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Win32;
using DrataRa.Helper;
using DrataRa.Helper.Utilities;
using DrataRa.Interfaces.Services.Net;
using DrataRa.Models.Startup;
using DrataRa.Properties;
using DrataRa.Services.Startup;
using DrataRa.Views;
using PelnoRia.DbContexts;
using PelnoRia.Models;

namespace DrataRa.ViewModels.UserManagement
{
    internal class MySqlCredentialViewModel : DesertViewModel
    {
        /// <summary>
        /// Snapshot shared by every method here. The constructor loads it from the stored
        /// configuration, and each connect or test attempt replaces it with the form values.
        /// SaveMySqlStartupInfo writes from this snapshot, not from the live fields.
        /// </summary>
        private StartupConfiguration _startupConfig;
        private bool _useTls;
        private bool _useNoPublicallyKey;
        private bool _testSucceed;
        private bool _testButtonEnable;
        private bool _isLoading;
        private bool _useNetVersion;
        private string _host = string.Empty;
        private string _port = string.Empty;
        private string _dbName = string.Empty;
        private string _username = string.Empty;
        private string _password = string.Empty;
        private bool _formActive = true;
        private bool _formVisible = true;
        /// <summary>
        /// Defaults to true, so the parameterless constructor behaves as if opened from startup.
        /// </summary>
        private bool _callFromStartup = true;

        /// <summary>
        /// Raised only with true, after a successful connect and save while CallFromStartup is set.
        /// </summary>
        public event Action<bool> OnClosingView;

        /// <summary>
        /// Each read of a command property builds a new AsyncCommand around the matching private
        /// method.
        /// </summary>
        public AsyncCommand TestCommand => new AsyncCommand(TestConnection, null);

        public AsyncCommand ConnectToMySqlCommand => new AsyncCommand(ConnectToMySql, null);

        public AsyncCommand DumpDatabaseCommand => new AsyncCommand(DumpDatabase, null);

        public AsyncCommand SwitchToLocalVersionCommand => new AsyncCommand(SwitchToLocalVersion, null);

        public string Host
        {
            get => _host;
            set
            {
                // The setter skips unchanged values. Any real change re-evaluates
                // TestButtonEnable, and the other four text fields follow the same pattern.
                if (value != _host)
                {
                    this.ChangeProperty(ref _host, value, "Host");
                    TestButtonEnable = CanBeEnabledTestButton();
                }
            }
        }

        public string Port
        {
            get => _port;
            set
            {
                if (value != _port)
                {
                    this.ChangeProperty(ref _port, value, "Port");
                    TestButtonEnable = CanBeEnabledTestButton();
                }
            }
        }

        public string DbName
        {
            get => _dbName;
            set
            {
                if (value != _dbName)
                {
                    this.ChangeProperty(ref _dbName, value, "DbName");
                    TestButtonEnable = CanBeEnabledTestButton();
                }
            }
        }

        public string Username
        {
            get => _username;
            set
            {
                if (value != _username)
                {
                    this.ChangeProperty(ref _username, value, "Username");
                    TestButtonEnable = CanBeEnabledTestButton();
                }
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                if (value != _password)
                {
                    this.ChangeProperty(ref _password, value, "Password");
                    TestButtonEnable = CanBeEnabledTestButton();
                }
            }
        }

        public bool UseTls
        {
            get => _useTls;
            set => this.ChangeProperty(ref _useTls, value, "UseTls");
        }

        /// <summary>
        /// Stored as the inverse of AllowPublicKeyRetrieval, both when loading in
        /// FillFormWithExistingCredentials and when building the snapshot.
        /// </summary>
        public bool UseNoPublicallyKey
        {
            get => _useNoPublicallyKey;
            set => this.ChangeProperty(ref _useNoPublicallyKey, value, "UseNoPublicallyKey");
        }

        /// <summary>
        /// Set only inside this class. It is true after a successful validation and reset to false
        /// after ConnectToMySql completes without closing the view.
        /// </summary>
        public bool TestSucceed
        {
            get => _testSucceed;
            private set => this.ChangeProperty(ref _testSucceed, value, "TestSucceed");
        }

        public bool TestButtonEnable
        {
            get => _testButtonEnable;
            private set => this.ChangeProperty(ref _testButtonEnable, value, "TestButtonEnable");
        }

        public bool FormActive
        {
            get => _formActive;
            set => this.ChangeProperty(ref _formActive, value, "FormActive");
        }

        public bool FormVisible
        {
            get => _formVisible;
            set => this.ChangeProperty(ref _formVisible, value, "FormVisible");
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => this.ChangeProperty(ref _isLoading, value, "IsLoading");
        }

        public bool CallFromStartup
        {
            get => _callFromStartup;
            set => this.ChangeProperty(ref _callFromStartup, value, "CallFromStartup");
        }

        public bool UseNetVersion
        {
            get => _useNetVersion;
            set
            {
                // An unchanged value returns early. The constructor's fill therefore saves nothing
                // when the stored IsNetVersion is false, because that equals the field default.
                if (value == _useNetVersion)
                {
                    return;
                }
                this.ChangeProperty(ref _useNetVersion, value, "UseNetVersion");
                TestButtonEnable = CanBeEnabledTestButton();
                // Only switching off triggers a save. SaveMySqlStartupInfo is queued on the UI
                // dispatcher with BeginInvoke and not awaited, so the restart notice shows without
                // waiting for the write. The save takes IsNetVersion from this property but takes
                // host, port and credentials from _startupConfig, which may be the loaded values
                // rather than the current form.
                if (!value)
                {
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Func<Task>(SaveMySqlStartupInfo));
                    ValneviaMessageBox.Instance.ShowInfoMessage(AppResources4.RestartToApplyChanges);
                }
            }
        }

        /// <summary>
        /// Leaves _startupConfig null and every field empty. A later SaveMySqlStartupInfo then
        /// falls back to the form values.
        /// </summary>
        public MySqlCredentialViewModel()
        {
        }

        /// <summary>
        /// CallFromStartup is set before the fill so it is already in place for later messages. The
        /// fill runs each text setter, so TestButtonEnable reflects the loaded values once the
        /// constructor ends.
        /// </summary>
        public MySqlCredentialViewModel(bool callFromStartup = true)
        {
            CallFromStartup = callFromStartup;
            IsLoading = false;
            _startupConfig = StartupConfigurationService.Get(false);
            FillFormWithExistingCredentials();
            FormVisible = true;
        }

        /// <summary>
        /// Shares its validation path with TestConnection but shows nothing on success. On failure
        /// it picks the WinForms box when called from startup, otherwise ValneviaMessageBox. It
        /// returns TestSucceed so callers can stop early.
        /// </summary>
        private bool TryToConnectToDb()
        {
            _startupConfig = GetConnectionSettingsFromForm();
            // An invalid field has already shown its own message, so this branch only records
            // failure.
            if (IsConfigurationAllFieldsValid())
            {
                IsLoading = true;
                FormActive = false;
                if (StartupConfigurationService.IsMySqlConnectionStringValid(_startupConfig))
                {
                    // Makes the form snapshot the active configuration. ConnectToMySql and
                    // DumpDatabase read this back through StartupConfigurationService.Get.
                    StartupConfigurationService.SetStartupConfiguration(_startupConfig);
                    TestSucceed = true;
                }
                else
                {
                    if (CallFromStartup)
                    {
                        System.Windows.Forms.MessageBox.Show(AppResources4.ValneviaSpiroNetMysqlConnectionTestFailed);
                    }
                    else
                    {
                        ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.ValneviaSpiroNetMysqlConnectionTestFailed, null);
                    }
                    TestSucceed = false;
                }
            }
            else
            {
                TestSucceed = false;
            }
            // The loading flag and form state are restored on every path, including the
            // invalid-field path where they were never changed.
            IsLoading = false;
            FormActive = true;
            return TestSucceed;
        }

        /// <summary>
        /// Runs synchronously and returns a completed task. It always uses the WinForms message
        /// box, whatever CallFromStartup says, and a passing test also sets the snapshot as the
        /// active configuration.
        /// </summary>
        private Task TestConnection()
        {
            _startupConfig = GetConnectionSettingsFromForm();
            if (IsConfigurationAllFieldsValid())
            {
                IsLoading = true;
                FormActive = false;
                if (StartupConfigurationService.IsMySqlConnectionStringValid(_startupConfig))
                {
                    StartupConfigurationService.SetStartupConfiguration(_startupConfig);
                    TestSucceed = true;
                    System.Windows.Forms.MessageBox.Show(AppResources4.ValneviaSpiroNetMysqlConnectionTestOk);
                }
                else
                {
                    TestSucceed = false;
                    System.Windows.Forms.MessageBox.Show(AppResources4.ValneviaSpiroNetMysqlConnectionTestFailed);
                }
            }
            else
            {
                TestSucceed = false;
            }
            IsLoading = false;
            FormActive = true;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs in this order: validate and activate the settings, confirm the service returns a
        /// configuration, open a StartupDbContext, persist, then either close or report.
        /// </summary>
        private async Task ConnectToMySql()
        {
            if (!TryToConnectToDb())
            {
                return;
            }
            if (StartupConfigurationService.Get(false) == null)
            {
                return;
            }
            await using (var startupDbContext = new StartupDbContext())
            {
                IsLoading = true;
                FormActive = false;
                if (await startupDbContext.Database.CanConnectAsync())
                {
                    // The settings are saved before the view is closed or the success message
                    // shows.
                    await SaveMySqlStartupInfo();
                    if (CallFromStartup)
                    {
                        // Returns with IsLoading still true and the form inactive. The
                        // OnClosingView handler takes over from here.
                        OnClosingView?.Invoke(true);
                        return;
                    }
                    IsLoading = false;
                    FormActive = true;
                    TestSucceed = false;
                    ValneviaMessageBox.Instance.ShowInfoMessage(AppResources4.ValneviaSpiroNetMysqlConnectionSucceed);
                    return;
                }
                // This is reached when CanConnectAsync reports false. The flags are reset first,
                // then the failure is reported in the same way as TryToConnectToDb.
                IsLoading = false;
                FormActive = true;
                TestSucceed = false;
                if (CallFromStartup)
                {
                    System.Windows.Forms.MessageBox.Show(AppResources4.ValneviaSpiroNetMysqlConnectionTestFailed);
                }
                else
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.ValneviaSpiroNetMysqlConnectionTestFailed, null);
                }
            }
        }

        /// <summary>
        /// Marks the first StartupSettings row as not the network version, saves, waits 500 ms,
        /// then shuts down the WPF application and asks WinForms to restart the process. FirstAsync
        /// throws if the table has no row, and IsLoading is never reset because the process ends.
        /// </summary>
        private async Task SwitchToLocalVersion()
        {
            IsLoading = true;
            await using (var startupDbContext = new StartupDbContext())
            {
                StartupSetting setting = await startupDbContext.StartupSettings.FirstAsync();
                setting.IsNetVersion = false;
                startupDbContext.StartupSettings.Update(setting);
                await startupDbContext.SaveChangesAsync();
                await Task.Delay(500);
                System.Windows.Application.Current.Shutdown();
                System.Windows.Forms.Application.Restart();
            }
        }

        /// <summary>
        /// Validates and activates the form settings first, so a failed connection never opens the
        /// dialog.
        /// </summary>
        private async Task DumpDatabase()
        {
            if (!TryToConnectToDb())
            {
                return;
            }
            var saveFileDialog = new SaveFileDialog
            {
                Filter = "SQL Files (*.sql)|*.sql",
                DefaultExt = ".sql",
                Title = "ValneviaSpiroNet-Database-Dump"
            };
            bool? dialogResult = saveFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool. Only an explicit true continues, so cancelling
            // or closing the dialog does nothing.
            if (dialogResult == true)
            {
                string filePath = saveFileDialog.FileName;
                if (string.IsNullOrEmpty(filePath))
                {
                    Console.WriteLine("No file path specified.");
                    return;
                }
                // The service gets its connection from the configuration just activated by
                // TryToConnectToDb, then writes the dump to the chosen path.
                var mySqlManagementService = DrataRaDependencyInjector.Instance.Resolve<IMySqlManagementService>();
                mySqlManagementService.SetConnection(StartupConfigurationService.Get(false));
                await mySqlManagementService.DumpAndEncryptDatabase(filePath);
            }
        }

        /// <summary>
        /// Null stored values keep the current field value through the ?? fallback. For example, a
        /// stored null Port leaves Port as its empty default. UseNetVersion is assigned first, and
        /// each later text setter recomputes TestButtonEnable against it.
        /// </summary>
        private void FillFormWithExistingCredentials()
        {
            if (_startupConfig == null)
            {
                return;
            }
            UseNetVersion = _startupConfig.IsNetVersion;
            Host = _startupConfig.Host ?? Host;
            Port = _startupConfig.Port ?? Port;
            DbName = _startupConfig.DataBaseName ?? DbName;
            Username = _startupConfig.UserName ?? Username;
            Password = _startupConfig.Password ?? Password;
            UseNoPublicallyKey = !_startupConfig.AllowPublicKeyRetrieval;
        }

        /// <summary>
        /// Upserts the single settings row. If a row exists it updates the first one found,
        /// otherwise it adds a new one. IsNetVersion comes from the UseNetVersion property, while
        /// every connection field comes from _startupConfig.
        /// </summary>
        private async Task SaveMySqlStartupInfo()
        {
            // With no snapshot yet, for example after the parameterless constructor, the current
            // form values are used.
            _startupConfig ??= GetConnectionSettingsFromForm();
            await using (var startupDbContext = new StartupDbContext())
            {
                StartupSetting setting = startupDbContext.StartupSettings.FirstOrDefault();
                if (setting != null)
                {
                    setting.IsNetVersion = UseNetVersion;
                    setting.Host = _startupConfig.Host;
                    setting.DataBaseName = _startupConfig.DataBaseName;
                    setting.Password = _startupConfig.Password;
                    setting.Port = _startupConfig.Port;
                    setting.UserName = _startupConfig.UserName;
                    setting.AllowPublicKeyRetrieval = _startupConfig.AllowPublicKeyRetrieval;
                    // An existing program id is kept; a new one is generated only when it is
                    // blank.
                    if (string.IsNullOrWhiteSpace(setting.Pid))
                    {
                        setting.Pid = GetProgramId();
                    }
                    startupDbContext.StartupSettings.Update(setting);
                }
                else
                {
                    var newSetting = new StartupSetting
                    {
                        IsNetVersion = UseNetVersion,
                        DataBaseName = _startupConfig.DataBaseName,
                        Host = _startupConfig.Host,
                        Password = _startupConfig.Password,
                        Port = _startupConfig.Port,
                        UserName = _startupConfig.UserName,
                        AllowPublicKeyRetrieval = _startupConfig.AllowPublicKeyRetrieval,
                        Pid = GetProgramId()
                    };
                    startupDbContext.StartupSettings.Add(newSetting);
                }
                await startupDbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Delegates to ProgramIDutility with the Activation id type.
        /// </summary>
        private string GetProgramId()
        {
            return ProgramIDutility.GenerateProgramID(ProgramIDutility.ProgramID_Type.Activation);
        }

        /// <summary>
        /// Builds a fresh snapshot of the form each call. IsNetVersion is always true here, and
        /// AllowPublicKeyRetrieval is the inverse of UseNoPublicallyKey.
        /// </summary>
        private StartupConfiguration GetConnectionSettingsFromForm()
        {
            return new StartupConfiguration
            {
                Host = Host,
                DataBaseName = DbName,
                UserName = Username,
                Password = Password,
                Port = Port,
                IsNetVersion = true,
                AllowPublicKeyRetrieval = !UseNoPublicallyKey
            };
        }

        /// <summary>
        /// Checks host, port, database name, user name and password in that order. It stops at the
        /// first failure with one message box naming that field. Host and port must also pass the
        /// TextUtility format checks. A null snapshot returns false with no message.
        /// </summary>
        private bool IsConfigurationAllFieldsValid()
        {
            if (_startupConfig != null)
            {
                if (string.IsNullOrEmpty(_startupConfig.Host) || !TextUtility.IsValidAddress(_startupConfig.Host))
                {
                    System.Windows.Forms.MessageBox.Show(AppResources4.ValneviaSpiroNetInvalidHost);
                    return false;
                }
                if (string.IsNullOrEmpty(_startupConfig.Port) || !TextUtility.IsValidTcpPort(_startupConfig.Port))
                {
                    System.Windows.Forms.MessageBox.Show(AppResources4.ValneviaSpiroNetInvalidPort);
                    return false;
                }
                if (string.IsNullOrEmpty(_startupConfig.DataBaseName))
                {
                    System.Windows.Forms.MessageBox.Show(AppResources4.DbNameInvalid);
                    return false;
                }
                if (string.IsNullOrEmpty(_startupConfig.UserName))
                {
                    System.Windows.Forms.MessageBox.Show(AppResources4.ValneviaSpiroNetInvalidUsername);
                    return false;
                }
                if (string.IsNullOrEmpty(_startupConfig.Password))
                {
                    System.Windows.Forms.MessageBox.Show(AppResources4.ValneviaSpiroNetInvalidPassword);
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks only that the five text fields are non-empty and that UseNetVersion is on. With
        /// every field filled but UseNetVersion off, the button stays disabled. Format checks
        /// happen later, in IsConfigurationAllFieldsValid.
        /// </summary>
        private bool CanBeEnabledTestButton()
        {
            return !string.IsNullOrEmpty(Host) && !string.IsNullOrEmpty(Port) && !string.IsNullOrEmpty(DbName) && !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password) && UseNetVersion;
        }
    }
}
