/*
 * Backs the popup that creates or edits a DDS interoperability connection. Load either keeps a
 * fresh connection or fetches a stored one by id, then copies its standard and credentials into
 * the bound properties. Choosing a standard rebuilds the connection's configuration, and the
 * username and password setters push their values into every supported-provider configuration.
 * Each edit reruns ValidateFields, and IsLoading gates the confirm, cancel and delete buttons
 * while work is pending. Confirm saves through the unit of work and records the saved id in the
 * connection-id setting; delete removes the connection and resets that setting.
 */
using SyviVia.AdditionalModels;
using SyviVia.Enums;

using BradeRio;

using GaltaTia;
using GaltaTia.Enums;

using DrataRa.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.Services;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Interfaces.Views;
using DrataRa.Models.Startup;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Views;

namespace DrataRa.ViewModels.Interoperability
{
    internal class DDSConnectionViewModel : DesertViewModel
    {
        #region Constructor

        private readonly IInteroperabilityUnitOfWork _unitOfWork;
        private readonly IValneviaMessageBox _valneviaMessageBox;
        private readonly IPopupService _popupService;
        private readonly ISettingService _settingService;

        public DDSConnectionViewModel(IInteroperabilityUnitOfWork unitOfWork, IValneviaMessageBox valneviaMessageBox, IPopupService popupService, ISettingService settingService)
        {
            _unitOfWork = unitOfWork;
            _valneviaMessageBox = valneviaMessageBox;
            _popupService = popupService;
            _settingService = settingService;
        }

        /// <summary>
        /// Leaves the four services unassigned, so Load and the commands depend on an instance
        /// built with the four-argument constructor.
        /// </summary>
        public DDSConnectionViewModel()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Starts as an empty connection for the create case. Load replaces it with the stored one
        /// when given a positive id, and the setters below change whichever instance is current.
        /// </summary>
        public InteroperabilityConnection InteroperabilityConnection { get; private set; } = new InteroperabilityConnection();

        private string _serverUsername = string.Empty;
        public string ServerUsername
        {
            get { return _serverUsername; }
            set
            {
                ChangeProperty(ref _serverUsername, value);
                // Copies the username into every supported-provider configuration so the
                // connection saved by ConfirmCommand carries it. Configurations of other types are
                // skipped.
                foreach (ValneviaSupportedProviderInteroperabilityConfiguration configuration in InteroperabilityConnection.InteroperabilityConfigurations.OfType<ValneviaSupportedProviderInteroperabilityConfiguration>())
                {
                    configuration.EndpointUsername = value;
                }
                ValidateFields();
            }
        }

        private string _serverPassword = string.Empty;
        public string ServerPassword
        {
            get { return _serverPassword; }
            set
            {
                // Assigned without ChangeProperty, so this setter raises no change notification
                // for the property. The value still reaches the configurations and triggers
                // revalidation.
                _serverPassword = value;
                foreach (ValneviaSupportedProviderInteroperabilityConfiguration configuration in InteroperabilityConnection.InteroperabilityConfigurations.OfType<ValneviaSupportedProviderInteroperabilityConfiguration>())
                {
                    configuration.EndpointPassword = value;
                }
                ValidateFields();
            }
        }

        public string Title
        {
            get { return _title; }
            set { ChangeProperty(ref _title, value); }
        }

        private string _title = "DDS";
        private bool _isLoading = true;
        private bool _isConfirmEnabled;
        private bool _isDeleteButtonVisible;

        private EnumObject<byte>? _selectedStandard;

        private List<EnumObject<byte>>? _standards;

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                // IsConfirmEnabled, IsCancelEnabled and IsDeleteEnabled are all computed from the
                // loading flag. Each must be re-announced whenever the flag changes, or the
                // buttons would keep their old state.
                ChangeProperty(ref _isLoading, value);
                NotifyPropertyChanged(nameof(IsConfirmEnabled));
                NotifyPropertyChanged(nameof(IsCancelEnabled));
                NotifyPropertyChanged(nameof(IsDeleteEnabled));
            }
        }

        public bool IsConfirmEnabled
        {
            // The stored flag comes from ValidateFields but only counts once loading ends. A valid
            // form therefore still shows a disabled button while a save or load runs.
            get { return _isConfirmEnabled && !_isLoading; }
            set { ChangeProperty(ref _isConfirmEnabled, value); }
        }

        public bool IsCancelEnabled => !IsLoading;

        public bool IsDeleteEnabled => IsLoading == false && IsDeleteButtonVisible;

        public bool IsDeleteButtonVisible
        {
            get { return _isDeleteButtonVisible; }
            set { ChangeProperty(ref _isDeleteButtonVisible, value); }
        }

        public EnumObject<byte>? SelectedStandard
        {
            get => _selectedStandard;
            set
            {
                ChangeProperty(ref _selectedStandard, value);
                // A null selection leaves the existing configurations untouched but still
                // revalidates, which turns Confirm off.
                if (value is not null)
                {
                    // Replaces the whole configuration list with one new configuration for the
                    // chosen standard. The credentials already typed are carried over, so picking
                    // a standard after entering them loses nothing.
                    InteroperabilityConnection.InteroperabilityConfigurations =
                    [
                        new ValneviaSupportedProviderInteroperabilityConfiguration
                        {
                            InteroperabilityStandard = (InteroperabilityStandard)value.EnumElement,
                            OperationTypes = [OperationType.Undefined, OperationType.GET_PATIENTS],
                            EndpointUsername = ServerUsername,
                            EndpointPassword = ServerPassword
                        }
                    ];
                    InteroperabilityConnection.Provider = ValneviaSupportedProvider.DDS;
                    // The name is "DDS (" plus the element's text with every "DDS_" removed, plus
                    // ")".
                    InteroperabilityConnection.Name = $"DDS ({value.EnumElement.ToString().Replace("DDS_", "")})";
                }
                ValidateFields();
            }
        }

        public List<EnumObject<byte>> Standards
        {
            get
            {
                // The configuration service is resolved on every read, but the option list is
                // built only on the first read and then cached in _standards.
                var ddsConfigurations = DrataRaDependencyInjector.Instance.Resolve<DrataRa.Interfaces.Models.IDDSConfigurations>();
                // Each DDS configuration becomes an option whose element is its InteroperabilityId
                // and whose displayed text is its Name.
                _standards ??= ddsConfigurations.Configurations
                    .Select(c => new EnumObject<byte>(c.DDSConfigurationItem.InteroperabilityId)
                    {
                        LocalizedDescription = c.Name
                    }).ToList();
                return _standards;
            }
        }

        private SimpleCommand _confirmCommand;
        public SimpleCommand ConfirmCommand
        {
            get
            {
                return _confirmCommand ??= new(async () =>
                {
                    IsLoading = true;
                    var saveConResult = await _unitOfWork.SaveConnection(InteroperabilityConnection);
                    // On success IsLoading stays true because the popup is closed. Only the
                    // failure path turns it back off so the user can retry.
                    if (saveConResult.IsSuccessful)
                    {
                        // Marks the newly saved connection as the active one by storing its
                        // EntityId in the connection-id setting.
                        await _settingService.UpdateSettingAsyncTask(SettingKey.Interoperability_Connection_Id, true, saveConResult.EntityId);
                        _popupService.ClosePopup(false);
                        _valneviaMessageBox.ShowInfoMessage(AppResources2.CustomInteroperabilitySetupSuccess);
                    }
                    else
                    {
                        if (saveConResult.Exception != null)
                        {
                            // A failed result may carry no exception. Logging happens only when
                            // one exists, but the error message is shown either way.
                            SeltaVel.ValneviaLogger.WriteErrorLog(saveConResult.Exception);
                        }
                        _valneviaMessageBox.ShowErrorMessage(AppResources2.CustomInteroperabilityFailure);
                        IsLoading = false;
                    }
                });
            }
        }

        private SimpleCommand _deleteCommand;
        public SimpleCommand DeleteCommand
        {
            get
            {
                return _deleteCommand ??= new(() =>
                {
                    if (ValneviaMessageBox.Instance.AskForConfirmationDialog(AppResources2.ConfirmInteroperabilityDelete))
                    {
                        IsLoading = true;
                        // Queues the deletion on the WPF dispatcher and discards the returned
                        // operation, so the command returns at once. The connection is deleted
                        // first, then the setting is reset, then the manager is reopened.
                        _ = System.Windows.Application.Current.Dispatcher.BeginInvoke(async () =>
                        {
                            await _unitOfWork.DeleteConnection(InteroperabilityConnection);
                            await _settingService.ResetSettingToDefaultAsyncTask(SettingKey.Interoperability_Connection_Id);
                            ExitAndReturnToEhrManager();
                        });
                    }
                });
            }
        }

        private SimpleCommand? _cancelCommand;
        /// <summary>
        /// Built once on first read and cached.
        /// </summary>
        public SimpleCommand CancelCommand => _cancelCommand ??= new SimpleCommand(ExitAndReturnToEhrManager);

        #endregion

        #region Methods

        public async Task Load(int interoperabilityConnectionId)
        {
            IsLoading = true;
            // An id of zero or less is the create case: nothing is fetched and the default empty
            // connection stays.
            if (interoperabilityConnectionId > 0)
            {
                IsDeleteButtonVisible = true;
                InteroperabilityConnection = await _unitOfWork.GetConnection(interoperabilityConnectionId);
                // For a missing connection, an error is shown and the method returns to the
                // manager early. This skips the final IsLoading = false because the popup is
                // already closed.
                if (InteroperabilityConnection == null)
                {
                    _valneviaMessageBox.ShowErrorMessage(AppResources.EHRNotPresent);
                    ExitAndReturnToEhrManager();
                    return;
                }
                else
                {
                    Title = AppResources.EditEHR;
                    if (InteroperabilityConnection.InteroperabilityConfigurations.Count > 0)
                    {
                        // Only the first configuration is read; its standard and credentials fill
                        // the form.
                        InteroperabilityConfiguration _ = InteroperabilityConnection.InteroperabilityConfigurations[0];
                        if (_ is ValneviaSupportedProviderInteroperabilityConfiguration configuration)
                        {
                            // Sets the backing field and raises the notification by hand so the
                            // SelectedStandard setter does not run and replace the loaded
                            // configuration list. First throws InvalidOperationException when no
                            // option's element equals the stored standard.
                            _selectedStandard = Standards.First(s => s.EnumElement == (int)configuration.InteroperabilityStandard);
                            NotifyPropertyChanged(nameof(SelectedStandard));
                            // These setters write the same values back into the configurations and
                            // call ValidateFields. Confirm still reads as disabled until IsLoading
                            // is cleared below.
                            ServerUsername = configuration.EndpointUsername;
                            ServerPassword = configuration.EndpointPassword;
                        }
                    }
                }
            }
            IsLoading = false;
        }

        private void ExitAndReturnToEhrManager()
        {
            // Closes this popup and opens a new EHR manager popup in its place.
            _popupService.ClosePopup(false);
            _popupService.ShowNewPopup(IPopupService.Control.EHR_MANAGER, PopupType.GENERAL_POPUP);
        }

        private void ValidateFields()
        {
            // Requires a chosen standard and a non-empty username; the password is not checked.
            // For example, a chosen standard, username "a" and an empty password enable Confirm.
            IsConfirmEnabled = _selectedStandard is not null && string.IsNullOrEmpty(ServerUsername) == false;
        }

        #endregion
    }
}
