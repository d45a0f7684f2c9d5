/*
 * Backs the popup for an Athena Health connection, whose standard and provider are fixed in the
 * constructor rather than chosen by the user. The constructor resolves its services from the
 * dependency container and seeds the connection with one AthenaNetApi configuration. Load swaps in
 * a stored connection when given a positive id and copies its credentials into the bound
 * properties, whose setters push them back into the configurations and revalidate. Confirm saves
 * and records the connection-id setting, delete removes the connection and resets that setting,
 * and leaving the popup disposes the unit of work.
 */
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using SyviVia.Model;
using BradeRio;
using GaltaTia.Enums;
using DrataRa.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.Services;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Interfaces.Views;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Views;
using DrataRa.Views.Interoperability;

namespace DrataRa.ViewModels.Interoperability
{
    public class EHRConnectionViewModel : DesertViewModel
    {
        #region Constructor

        private readonly IInteroperabilityUnitOfWork _unitOfWork;
        private readonly IValneviaMessageBox _valneviaMessageBox;
        private readonly IPopupService _popupService;
        private readonly ISettingService _settingService;
        /// <summary>
        /// Loading starts false here, so before Load runs, Confirm depends only on validation.
        /// </summary>
        private bool _isLoading = false;
        private bool _isConfirmEnabled = false;
        private bool _isDeleteButtonVisible = false;

        /// <summary>
        /// Preset by the constructor. Load replaces the whole object for a positive id, which
        /// discards the constructor's default configuration in that case.
        /// </summary>
        public InteroperabilityConnection InteroperabilityConnection { get; private set; } = new InteroperabilityConnection();
        public EHRConnectionViewModel()
        {
            _unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IInteroperabilityUnitOfWork>();
            _valneviaMessageBox = DrataRaDependencyInjector.Instance.Resolve<IValneviaMessageBox>();
            _popupService = DrataRaDependencyInjector.Instance.Resolve<IPopupService>();
            _settingService = DrataRaDependencyInjector.Instance.Resolve<ISettingService>();
            // One configuration that requests the Undefined and GET_PATIENTS operations.
            // Credentials are added later by the username and password setters.
            InteroperabilityConnection.InteroperabilityConfigurations = new List<InteroperabilityConfiguration>(1)
            {
                new ValneviaSupportedProviderInteroperabilityConfiguration
                {
                    InteroperabilityStandard = InteroperabilityStandard.AthenaNetApi,
                    OperationTypes = new OperationType[] { OperationType.Undefined, OperationType.GET_PATIENTS }
                }
            };
            InteroperabilityConnection.Provider = ValneviaSupportedProvider.ATHENA_HEALTH;
            InteroperabilityConnection.Name = "Athena Health";
        }

        #endregion

        #region Properties

        private string _serverUsername = string.Empty;
        public string ServerUsername
        {
            get { return _serverUsername; }
            set
            {
                ChangeProperty(ref _serverUsername, value);
                // Writes the username into every supported-provider configuration so the saved
                // connection carries it.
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
                // Written straight to the field with no change notification. Validation ignores
                // the password, but the call keeps the confirm flag current.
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

        private string _title = "Athena Health";

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                // The three enabled flags below are derived from loading, so each is re-announced
                // here.
                ChangeProperty(ref _isLoading, value);
                NotifyPropertyChanged(nameof(IsConfirmEnabled));
                NotifyPropertyChanged(nameof(IsCancelEnabled));
                NotifyPropertyChanged(nameof(IsDeleteEnabled));
            }
        }

        public bool IsConfirmEnabled
        {
            // The validated flag is suppressed while loading is in progress.
            get { return _isConfirmEnabled && _isLoading == false; }
            set { ChangeProperty(ref _isConfirmEnabled, value); }
        }

        public bool IsCancelEnabled => _isLoading == false;

        public bool IsDeleteEnabled => _isLoading == false && IsDeleteButtonVisible;

        public bool IsDeleteButtonVisible
        {
            get { return _isDeleteButtonVisible; }
            set { ChangeProperty(ref _isDeleteButtonVisible, value); }
        }

        public SimpleCommand ConfirmCommand
        {
            get
            {
                // A new command object is created on every read of this property.
                return new(async () =>
                {
                    IsLoading = true;
                    SaveActionResult saveConResult = await _unitOfWork.SaveConnection(InteroperabilityConnection);
                    if (saveConResult.IsSuccessful)
                    {
                         // Stores the saved entity id as the active connection before the popup
                         // closes.
                         await _settingService.UpdateSettingAsyncTask(SettingKey.Interoperability_Connection_Id, true, saveConResult.EntityId);
                        _popupService.ClosePopup(false);
                        // Disposed after the popup closes; once this branch runs, this view model
                        // must not use the unit of work again.
                        _unitOfWork.Dispose();
                        _valneviaMessageBox.ShowInfoMessage(AppResources2.CustomInteroperabilitySetupSuccess);
                    }
                    else
                    {
                        if (saveConResult.Exception != null)
                        {
                            SeltaVel.ValneviaLogger.WriteErrorLog(saveConResult.Exception);
                        }
                        _valneviaMessageBox.ShowErrorMessage(AppResources2.CustomInteroperabilityFailure);
                        // Only the failure path re-enables the buttons, so the user can correct
                        // the input and retry.
                        IsLoading = false;
                    }
                });
            }
        }

        public SimpleCommand CancelCommand => new SimpleCommand(ExitAndReturnToEhrManager);

        public SimpleCommand DeleteCommand
        {
            get
            {
                return new(() =>
                {
                    if (ValneviaMessageBox.Instance.AskForConfirmationDialog(AppResources2.ConfirmInteroperabilityDelete))
                    {
                        IsLoading = true;
                        // Deletion runs queued on the dispatcher. The setting is reset only after
                        // the delete completes, and then the popup closes and the unit of work is
                        // disposed.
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
        #endregion

        #region Methods

        private void ExitAndReturnToEhrManager()
        {
            _popupService.ClosePopup(false);
            // After disposal the unit of work cannot be reused, so this is the view model's last
            // step. Unlike the DDS popup, no EHR manager popup is opened here.
            _unitOfWork.Dispose();
        }

        public async Task Load(int interoperabilityConnectionId)
        {
            IsLoading = true;
            // Ids of zero or less keep the constructor's Athena configuration for a new
            // connection.
            if (interoperabilityConnectionId > 0)
            {
                IsDeleteButtonVisible = true;
                InteroperabilityConnection = await _unitOfWork.GetConnection(interoperabilityConnectionId);
                if (InteroperabilityConnection.InteroperabilityConfigurations.Count > 0)
                {
                    // Credentials are copied only from the first configuration, and only when it
                    // is a supported-provider configuration.
                    if (InteroperabilityConnection.InteroperabilityConfigurations[0] is ValneviaSupportedProviderInteroperabilityConfiguration configuration)
                    {
                        ServerUsername = configuration.EndpointUsername;
                        ServerPassword = configuration.EndpointPassword;
                    }
                }
            }
            IsLoading = false;
        }

        private void ValidateFields()
        {
            // Only the username is required; an empty password still enables Confirm.
            IsConfirmEnabled = !string.IsNullOrEmpty(ServerUsername);
        }

        #endregion
    }
}
