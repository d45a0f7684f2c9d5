/*
 * Backs the dialog that creates or edits one export connection. Picking a standard rebuilds the
 * single configuration inside InteroperabilityConnection. Each field setter then copies its value
 * into that configuration and re-runs ValidateFields, which drives IsConfirmEnabled. Load must run
 * first: a positive id fills the fields from the stored connection, and any other id leaves a new,
 * empty one. Confirm saves the connection and stores its id as the active profile setting. Delete
 * removes it and resets that setting. Cancel and Delete close the popup and reopen the EHR
 * manager.
 */
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using SyviVia.Model;
using GaltaTia.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using DrataRa.Enums;
using DrataRa.Interfaces;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Interfaces.Views;
using DrataRa.Interfaces.Services;
using DrataRa.Properties;
using DrataRa.Views;
using ValneviaUtilities;
using System.Windows.Forms;
using DialogResult = System.Windows.Forms.DialogResult;
using System.Windows.Threading;

namespace DrataRa.ViewModels.Interoperability
{
    public class CustomInteroperabilityViewModel : DesertViewModel
    {
        /// <summary>
        /// Demo web-service values written by LoadDemoUrlOrFileSystemPathIfNecessary when HL7Web is
        /// picked while the endpoint is empty or still holds the demo folder.
        /// </summary>
        public const string HL7_DEMO_WEB_SERVICE_URL = "https://interop-demo.example/corewebapi/v3/hl7/";
        public const string HL7_DEMO_WEB_SERVICE_USERNAME = "demouser";
        public const string HL7_DEMO_WEB_SERVICE_PASSWORD = "<DEMO_API_PASSWORD>";

        /// <summary>
        /// Demo export folder under the app-data folder, used for HL7FileSystem when the endpoint
        /// is empty or still holds the demo URL. Switching between the two standards swaps one demo
        /// for the other but never overwrites a value the user typed.
        /// </summary>
        public static readonly string HL7_DEMO_FILE_SYTEM_PATH =
            Path.Combine(ValneviaFilePaths.ValneviaSpiroInteroperabilityMainAppDataFolder, "HL7");

        private static readonly Regex WebSocketHostRegex = new Regex(
            @"^((\d{1,3}\.){3}\d{1,3}|localhost|[\w.-]+):" +
            @"([1-9]\d{0,4}|[1-5]\d{4}|6[0-4]\d{3}|65[0-4]\d{2}|655[0-2]\d|6553[0-5])$",
            RegexOptions.Compiled);

        private readonly IInteroperabilityUnitOfWork _unitOfWork;
        private readonly IValneviaMessageBox _valneviaMessageBox;
        private readonly IPopupService _popupService;
        private readonly ISettingService _settingService;

        /// <summary>
        /// Replaced outright by Load for an existing id. The setters below only reach it through
        /// the OfType loops, so until SelectedStandard has built a configuration list those loops
        /// find nothing and only the backing fields change.
        /// </summary>
        public InteroperabilityConnection InteroperabilityConnection { get; private set; } = new();

        public CustomInteroperabilityViewModel(IInteroperabilityUnitOfWork unitOfWork,
            IValneviaMessageBox valneviaMessageBox, IPopupService popupService, ISettingService settingService)
        {
            _unitOfWork = unitOfWork;
            _valneviaMessageBox = valneviaMessageBox;
            _popupService = popupService;
            _settingService = settingService;
        }

        /// <summary>
        /// The URL/path row shows for the file-system and web standards and the host row only for
        /// WebSocket; with no standard picked, neither shows.
        /// </summary>
        public bool IsUrlSectionVisible => SelectedStandard is not null &&
                                         SelectedStandard.EnumElement != InteroperabilityStandard.WebSocketHl7;

        public bool IsWebsocketHostVisible => SelectedStandard is not null &&
                                            SelectedStandard.EnumElement == InteroperabilityStandard.WebSocketHl7;

        public bool IsAuthSectionVisible => SelectedStandard?.EnumElement == InteroperabilityStandard.VALNEVIA_HL7_WebService;

        /// <summary>
        /// The HL7 version picker is offered for the file-system and WebSocket standards but not
        /// for the web service.
        /// </summary>
        public bool IsHl7StandardVersionVisible
        {
            get
            {
                var selected = SelectedStandard?.EnumElement;
                return selected is InteroperabilityStandard.VALNEVIA_HL7_FileSystem
                    or InteroperabilityStandard.WebSocketHl7;
            }
        }

        public string UrlOrPathTextLabel => SelectedStandard?.EnumElement == InteroperabilityStandard.VALNEVIA_HL7_FileSystem
            ? AppResources2.FileSystemPath
            : AppResources.EHRUrl;

        private string _urlOrFileSystemPath = "";

        /// <summary>
        /// Also set by the folder dialog, the demo loader and Load; every assignment is copied into
        /// the configuration and re-validated.
        /// </summary>
        public string UrlOrFileSystemPath
        {
            get => _urlOrFileSystemPath;
            set
            {
                ChangeProperty(ref _urlOrFileSystemPath, value);

                foreach (var config in InteroperabilityConnection.InteroperabilityConfigurations.OfType<ValneviaSupportedProviderInteroperabilityConfiguration>())
                {
                    config.EndpointUrl = value;
                }
                
                ValidateFields();
            }
        }

        private string _serverUsername = string.Empty;

        public string ServerUsername
        {
            get => _serverUsername;
            set
            {
                ChangeProperty(ref _serverUsername, value);

                foreach (var config in InteroperabilityConnection.InteroperabilityConfigurations.OfType<ValneviaSupportedProviderInteroperabilityConfiguration>())
                {
                    config.EndpointUsername = value;
                }

                ValidateFields();
            }
        }

        private string _serverPassword = string.Empty;

        public string ServerPassword
        {
            get => _serverPassword;
            set
            {
                // Assigns the field directly, so unlike the other fields no change notification is
                // raised for this property.
                _serverPassword = value;

                foreach (var config in InteroperabilityConnection.InteroperabilityConfigurations.OfType<ValneviaSupportedProviderInteroperabilityConfiguration>())
                {
                    config.EndpointPassword = value;
                }

                ValidateFields();
            }
        }

        private string _webSocketHost = "0.0.0.0:1024";

        public string WebSocketHost
        {
            get => _webSocketHost;
            set
            {
                ChangeProperty(ref _webSocketHost, value);
                // Writes the same EndpointUrl as UrlOrFileSystemPath, so whichever of the two was
                // set last is the value that gets saved.
                foreach (ValneviaSupportedProviderInteroperabilityConfiguration configuration in InteroperabilityConnection.InteroperabilityConfigurations.OfType<ValneviaSupportedProviderInteroperabilityConfiguration>())
                {
                    configuration.EndpointUrl = value;
                }

                ValidateFields();
            }
        }

        /// <summary>
        /// Starts as the create caption; Load switches it to the edit caption for an existing
        /// connection.
        /// </summary>
        private string _title = AppResources.CreateNewEHR;

        public string Title
        {
            get => _title;
            set => ChangeProperty(ref _title, value);
        }

        private string _name = "";

        public string Name
        {
            get => _name;
            set
            {
                ChangeProperty(ref _name, value);
                InteroperabilityConnection.Name = value;
                ValidateFields();
            }
        }

        /// <summary>
        /// Starts true so Confirm, Cancel and Delete stay disabled until Load finishes.
        /// </summary>
        private bool _isLoading = true;

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                ChangeProperty(ref _isLoading, value);
                // These three getters read IsLoading, so the view must be told to re-read them
                // whenever it changes.
                NotifyPropertyChanged(nameof(IsConfirmEnabled));
                NotifyPropertyChanged(nameof(IsCancelEnabled));
                NotifyPropertyChanged(nameof(IsDeleteEnabled));
            }
        }

        private bool _isConfirmEnabled;

        public bool IsConfirmEnabled
        {
            // Combines the validation result with the loading flag, so ValidateFields can set true
            // during a save without re-enabling the button.
            get => _isConfirmEnabled && !_isLoading;
            set => ChangeProperty(ref _isConfirmEnabled, value);
        }

        public bool IsCancelEnabled => !IsLoading;

        public bool IsDeleteEnabled => !IsLoading && IsDeleteButtonVisible;

        private bool _isDeleteButtonVisible;

        public bool IsDeleteButtonVisible
        {
            get => _isDeleteButtonVisible;
            set => ChangeProperty(ref _isDeleteButtonVisible, value);
        }

        public bool IsUrlTextBoxEnabled => SelectedStandard?.EnumElement != InteroperabilityStandard.VALNEVIA_HL7_FileSystem;
        public bool IsFileSystemPathButtonVisible => SelectedStandard?.EnumElement == InteroperabilityStandard.VALNEVIA_HL7_FileSystem && IsUrlSectionVisible;

        /// <summary>
        /// Setting a non-null standard replaces the previous configuration list with a new one
        /// built from the endpoint, credentials and HL7 settings currently held by the fields.
        /// </summary>
        private EnumObject<InteroperabilityStandard> _selectedStandard;

        public EnumObject<InteroperabilityStandard> SelectedStandard
        {
            get => _selectedStandard;
            set
            {
                ChangeProperty(ref _selectedStandard, value);
                NotifyPropertyChanged(nameof(IsUrlSectionVisible));
                NotifyPropertyChanged(nameof(IsAuthSectionVisible));
                NotifyPropertyChanged(nameof(IsHl7StandardVersionVisible));
                NotifyPropertyChanged(nameof(UrlOrPathTextLabel));
                NotifyPropertyChanged(nameof(IsUrlTextBoxEnabled));
                NotifyPropertyChanged(nameof(IsFileSystemPathButtonVisible));
                NotifyPropertyChanged(nameof(IsWebsocketHostVisible));
                if (value is not null)
                {
                    const ValneviaSupportedProvider provider = ValneviaSupportedProvider.UNKNOWN;
                    const OperationType operationType = OperationType.POST_TEST_RESULTS;
                    InteroperabilityConnection.InteroperabilityConfigurations = new()
                    {
                        new ValneviaSupportedProviderInteroperabilityConfiguration()
                        {
                            // The configuration is tagged with both Unknown and Export operation
                            // types, and the provider is fixed to Other.
                            InteroperabilityStandard = value.EnumElement,
                            EndpointUrl = value.EnumElement == InteroperabilityStandard.WebSocketHl7
                                ? _webSocketHost
                                : _urlOrFileSystemPath,
                            EndpointUsername = _serverUsername,
                            EndpointPassword = _serverPassword,
                            InteroperabilitySettings = _selectedHL7Standard is null
                                ? null
                                : JsonSerializer.Serialize(new
                                {
                                    HL7Standard = _selectedHL7Standard.EnumElement.ToString().ToLower()
                                }),
                            OperationTypes = new[]
                            {
                                OperationType.Unknown,
                                operationType
                            }
                        }
                    };
                    InteroperabilityConnection.Provider = provider;
                }

                // Demo values are applied before validation so that a freshly chosen standard can
                // become confirmable straight away.
                LoadDemoUrlOrFileSystemPathIfNecessary();
                ValidateFields();
            }
        }

        private List<EnumObject<InteroperabilityStandard>> _standards;

        /// <summary>
        /// Built once, lazily, in display order. Load looks up the stored standard here with First,
        /// which throws if the stored value is not one of these three.
        /// </summary>
        public List<EnumObject<InteroperabilityStandard>> Standards
        {
            get => _standards ??= new List<EnumObject<InteroperabilityStandard>>
            {
                new(InteroperabilityStandard.VALNEVIA_HL7_FileSystem)
                    { LocalizedDescription = AppResources2.Hl7FileSystem },
                new(InteroperabilityStandard.VALNEVIA_HL7_WebService)
                    { LocalizedDescription = AppResources2.Hl7WebService },
                new(InteroperabilityStandard.WebSocketHl7)
                    { LocalizedDescription = "HL7 via WebSocket" }
            };
        }

        private List<EnumObject<HL7Standard>> _hL7Standards;

        /// <summary>
        /// Built once. Load and the default selection look up entries here by enum value.
        /// </summary>
        public List<EnumObject<HL7Standard>> HL7Standards
        {
            get => _hL7Standards ??= new List<EnumObject<HL7Standard>>
            {
                new(HL7Standard.Hl7MirVersion)
                    { LocalizedDescription = "VALNEVIA HL7 Version" },
                new(HL7Standard.Hl7Version251)
                    { LocalizedDescription = "HL7 2.5.1" }
            };
        }

        private EnumObject<HL7Standard> _selectedHL7Standard;

        /// <summary>
        /// Stores the choice as JSON in InteroperabilitySettings, lower-cased. For example, v2_5_1
        /// becomes {"HL7Standard":"v2_5_1"}, and a null selection writes a null value. No change
        /// notification is raised here, which is why Load raises it itself.
        /// </summary>
        public EnumObject<HL7Standard> SelectedHL7Standard
        {
            get => _selectedHL7Standard;
            set
            {
                _selectedHL7Standard = value;
                foreach (ValneviaSupportedProviderInteroperabilityConfiguration configuration in InteroperabilityConnection.InteroperabilityConfigurations.OfType<ValneviaSupportedProviderInteroperabilityConfiguration>())
                {
                    configuration.InteroperabilitySettings = JsonSerializer.Serialize(new
                    {
                        HL7Standard = value?.EnumElement.ToString().ToLower()
                    });
                }

                ValidateFields();
            }
        }

        private SimpleCommand _confirmCommand;

        /// <summary>
        /// IsLoading is raised for the whole save, so every button stays disabled. On success it is
        /// left raised because the popup closes; on failure any exception is logged and the buttons
        /// are re-enabled so the user can retry.
        /// </summary>
        public SimpleCommand ConfirmCommand => _confirmCommand ??= new SimpleCommand(async () =>
        {
            IsLoading = true;
            SaveActionResult res = await _unitOfWork.SaveConnection(InteroperabilityConnection);

            if (res.IsSuccessful)
            {
                // Stores the id the save returned as Interoperability_Connection_Id, so the saved
                // connection becomes the active profile.
                await _settingService.UpdateSettingAsyncTask(SettingKey.Interoperability_Connection_Id, true,
                    res.EntityId);
                _popupService.ClosePopup();
                _valneviaMessageBox.ShowInfoMessage(AppResources2.CustomInteroperabilitySetupSuccess);
            }
            else
            {
                if (res.Exception is not null)
                {
                    SeltaVel.ValneviaLogger.WriteErrorLog(res.Exception);
                }

                _valneviaMessageBox.ShowErrorMessage(AppResources2.CustomInteroperabilityFailure);
                IsLoading = false;
            }
        });

        private SimpleCommand _deleteCommand;

        /// <summary>
        /// Confirmation uses the static message box instance rather than the injected one.
        /// </summary>
        public SimpleCommand DeleteCommand => _deleteCommand ??= new SimpleCommand(() =>
        {
            if (ValneviaMessageBox.Instance.AskForConfirmationDialog(AppResources2.ConfirmInteroperabilityDelete))
            {
                IsLoading = true;
                // The async deletion is queued on the UI dispatcher, so the command returns at
                // once. IsLoading stays true until the EHR manager replaces this popup.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(async () =>
                {
                    await _unitOfWork.DeleteConnection(InteroperabilityConnection);
                    // The connection is deleted first and the active-profile setting is then reset
                    // to its default, so no profile id is left pointing at the removed connection.
                    await _settingService.ResetSettingToDefaultAsyncTask(SettingKey.Interoperability_Connection_Id);
                    ExitAndReturnToEhrManager();
                });
            }
        });

        private SimpleCommand _cancelCommand;

        public SimpleCommand CancelCommand => _cancelCommand ??= new SimpleCommand(ExitAndReturnToEhrManager);

        /// <summary>
        /// A new command is created on every read. A cancelled dialog leaves the path unchanged,
        /// and a chosen folder goes through the UrlOrFileSystemPath setter so the configuration and
        /// validation follow it.
        /// </summary>
        public SimpleCommand OpenDialog => new(() =>
        {
            using var dialog = new FolderBrowserDialog();
            var result = dialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                string folderPath = dialog.SelectedPath;
                UrlOrFileSystemPath = folderPath;
            }
        });

        /// <summary>
        /// An id of zero or less keeps the empty new connection, leaving Delete hidden and the
        /// create title in place. Only the first configuration of a loaded connection is read.
        /// </summary>
        public async Task Load(int interoperabilityConnectionId)
        {
            IsLoading = true;
            if (interoperabilityConnectionId > 0)
            {
                IsDeleteButtonVisible = true;
                InteroperabilityConnection = await _unitOfWork.GetConnection(interoperabilityConnectionId);
                // When no connection is found, an error is shown and the popup is replaced.
                // IsLoading is left true on this path.
                if (InteroperabilityConnection is null)
                {
                    _valneviaMessageBox.ShowErrorMessage(AppResources.EHRNotPresent);
                    ExitAndReturnToEhrManager();
                    return;
                }

                Title = AppResources.EditEHR;
                Name = InteroperabilityConnection.Name;
                
                if (InteroperabilityConnection.InteroperabilityConfigurations.Count > 0)
                {
                    var firstInteroperabilityConfiguration = InteroperabilityConnection.InteroperabilityConfigurations[0];
                    if (firstInteroperabilityConfiguration is ValneviaSupportedProviderInteroperabilityConfiguration
                        configuration)
                    {
                        // Sets the backing field and notifies, instead of using the setter, so the
                        // loaded configuration is not replaced by a fresh one and no demo values
                        // are applied.
                        _selectedStandard = Standards.First(s =>
                            s.EnumElement == configuration.InteroperabilityStandard);
                        NotifyPropertyChanged(nameof(SelectedStandard));

                        // These setters copy the loaded values back into the same configuration
                        // and re-validate. The visibility notifications that follow refresh the
                        // rows for the loaded standard.
                        if (configuration.InteroperabilityStandard == InteroperabilityStandard.WebSocketHl7)
                            WebSocketHost = configuration.EndpointUrl;
                        else
                            UrlOrFileSystemPath = configuration.EndpointUrl;
                        ServerUsername = configuration.EndpointUsername;
                        ServerPassword = configuration.EndpointPassword;
                        NotifyPropertyChanged(nameof(IsUrlSectionVisible));
                        NotifyPropertyChanged(nameof(IsAuthSectionVisible));
                        NotifyPropertyChanged(nameof(IsHl7StandardVersionVisible));
                        NotifyPropertyChanged(nameof(UrlOrPathTextLabel));
                        NotifyPropertyChanged(nameof(IsUrlTextBoxEnabled));
                        NotifyPropertyChanged(nameof(IsFileSystemPathButtonVisible));
                        NotifyPropertyChanged(nameof(IsWebsocketHostVisible));

                        var selected = _selectedStandard.EnumElement;
                        if (selected is InteroperabilityStandard.VALNEVIA_HL7_FileSystem
                            or InteroperabilityStandard.WebSocketHl7)
                        {
                            if (configuration.InteroperabilitySettings is not null)
                            {
                                // For example, {"HL7Standard":"v2_5_1"} yields "v2_5_1", which
                                // matches HL7Standard.Hl7Version251 ignoring case. First throws if no
                                // enum name matches, and a match equal to the enum's zero value
                                // leaves the selection unset.
                                var jsonNode = JsonNode.Parse(configuration.InteroperabilitySettings);
                                string? jsonValue = jsonNode?["HL7Standard"]?.ToString()?.ToLower();
                                if (!string.IsNullOrEmpty(jsonValue))
                                {
                                    var matchingEnum = Enum.GetValues<HL7Standard>()
                                        .First(enumValue => enumValue.ToString().Equals(jsonValue, StringComparison.CurrentCultureIgnoreCase));
                                    if (matchingEnum != default)
                                    {
                                        SelectedHL7Standard = HL7Standards.First(s => s.EnumElement == matchingEnum);
                                        NotifyPropertyChanged(nameof(SelectedHL7Standard));
                                    }
                                }
                            }
                            else
                            {
                                // With no stored settings, the picker defaults to ValneviaVersion.
                                // The setter then writes that default into the configuration.
                                SelectedHL7Standard = HL7Standards.First(s => s.EnumElement == HL7Standard.Hl7MirVersion);
                            }
                        }
                    }
                }
            }

            // Reached for both new and loaded connections, enabling the buttons subject to
            // validation.
            IsLoading = false;
        }

        /// <summary>
        /// Closes this popup before opening the EHR manager in its place.
        /// </summary>
        private void ExitAndReturnToEhrManager()
        {
            _popupService.ClosePopup();
            _popupService.ShowNewPopup(IPopupService.Control.EHR_MANAGER, PopupType.GENERAL_POPUP);
        }

        /// <summary>
        /// Run by every setter. The rules are: no standard means never confirmable. WebSocket also
        /// needs an HL7 version and a host matching WebSocketHostRegex, in addition to a non-empty
        /// name. The other standards need only a non-empty endpoint and name.
        /// </summary>
        private void ValidateFields()
        {
            if (_selectedStandard is null)
            {
                IsConfirmEnabled = false;
                return;
            }

            if (_selectedStandard.EnumElement == InteroperabilityStandard.WebSocketHl7)
            {
                IsConfirmEnabled = _selectedHL7Standard is not null &&
                                   !string.IsNullOrEmpty(_name) &&
                                   !string.IsNullOrEmpty(_webSocketHost) &&
                                   WebSocketHostRegex.IsMatch(_webSocketHost);
                return;
            }

            IsConfirmEnabled = _selectedStandard is not null &&
                               !string.IsNullOrEmpty(_urlOrFileSystemPath) &&
                               !string.IsNullOrEmpty(_name);
        }

        /// <summary>
        /// For example, switching from the file-system standard while the demo folder is still
        /// filled in replaces it with the demo URL and username, but a typed path is kept.
        /// WebSocket gets no demo values.
        /// </summary>
        private void LoadDemoUrlOrFileSystemPathIfNecessary()
        {
            switch (_selectedStandard?.EnumElement)
            {
                case InteroperabilityStandard.VALNEVIA_HL7_WebService:
                    if (string.IsNullOrEmpty(UrlOrFileSystemPath) || UrlOrFileSystemPath == HL7_DEMO_FILE_SYTEM_PATH)
                    {
                        UrlOrFileSystemPath = HL7_DEMO_WEB_SERVICE_URL;
                        ServerUsername = HL7_DEMO_WEB_SERVICE_USERNAME;
                        // The demo password is sent out through an app event rather than assigned
                        // to ServerPassword here.
                        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SetInteroperabilityPassword,
                            HL7_DEMO_WEB_SERVICE_PASSWORD);
                    }

                    break;
                case InteroperabilityStandard.VALNEVIA_HL7_FileSystem:
                    if (string.IsNullOrEmpty(UrlOrFileSystemPath) || UrlOrFileSystemPath == HL7_DEMO_WEB_SERVICE_URL)
                    {
                        UrlOrFileSystemPath = HL7_DEMO_FILE_SYTEM_PATH;
                    }

                    break;
            }
        }
    }
}
