using SyviVia.AdditionalModels;
using SyviVia.Enums;
using SyviVia.Model;
using SeltaVel;
using VeldaTia;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DrataRa.Enums;
using DrataRa.Interfaces.Services;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Interfaces.Views;
using DrataRa.Properties;
using DrataRa.Views;

namespace DrataRa.ViewModels.Interoperability {
	/// <summary>
	/// ViewModel to handle the creation and custom management of a connection with an EHR.
	/// </summary>
	internal class DortarioConnectionViewModel : DesertViewModel {
		#region Private fields

		/// <summary>
		/// <see cref="IInteroperabilityUnitOfWork"/> instance to pass to the <see cref="InteroperabilityConnection"/> object.
		/// </summary>
		private readonly IInteroperabilityUnitOfWork _unitOfWork;
		/// <summary>
		/// <see cref="IValneviaMessageBox"/> instance that points to an instance of <see cref="ValneviaMessageBox"/> class.
		/// Used to interact with the application's message box in order to display exceptions and results.
		/// </summary>
		private readonly IValneviaMessageBox _valneviaMessageBox;
		/// <summary>
		/// <see cref="IPopupService"/> instance that points to an instance of <see cref="PopupService"/> class.
		/// Used to switch between popups.
		/// </summary>
		private readonly IPopupService _popupService;
		/// <summary>
		/// <see cref="ISettingService"/> instance that points to an instance of <see cref="SettingService"/> class.
		/// Used to change DBMS settings.
		/// </summary>
		private readonly ISettingService _settingService;
		/// <summary>
		/// Backing field for the <see cref="ServerEndpoint"/> property.
		/// </summary>
		private string _serverEndpoint;
		/// <summary>
		/// Backing field for the <see cref="ServerUsername"/> property.
		/// </summary>
		private string _serverUsername;
		/// <summary>
		/// Backing field for the <see cref="ServerPassword"/> property.
		/// </summary>
		private string _serverPassword;
		/// <summary>
		/// Backing field for the <see cref="Title"/> property.
		/// </summary>
		private string _title;
		/// <summary>
		/// Backing field for the <see cref="IsLoading"/> property.
		/// </summary>
		private bool _isLoading = false;
		/// <summary>
		/// Backing field for the <see cref="IsConfirmEnabled"/> property.
		/// </summary>
		private bool _isConfirmEnabled = false;
		/// <summary>
		/// Backing field for the <see cref="IsDeleteButtonVisible"/> property.
		/// </summary>
		private bool _isDeleteButtonVisible = false;
		/// <summary>
		/// Local container for the <see cref="ConfirmCommand"/> property.
		/// </summary>
		private SimpleCommand _confirmCommand;
		/// <summary>
		/// Local container for the <see cref="DeleteCommand"/> property.
		/// </summary>
		private SimpleCommand _deleteCommand;
		/// <summary>
		/// Local container for the <see cref="CancelCommand"/> property.
		/// </summary>
		private SimpleCommand _cancelCommand;

		#endregion Private fields

		#region public properties
		/// <summary>
		/// The loaded <see cref="InteroperabilityConnection"/> object, that has all the changes
		/// attached to it when the user deletes or saves.
		/// </summary>
		public InteroperabilityConnection InteroperabilityConnection { get; private set; }
		/// <summary>
		/// The server endpoint of the chosen EHR platform.
		/// <br/>References the <see cref="ValneviaSupportedProviderInteroperabilityConfiguration.EndpointUrl"/> of the first <see cref="ValneviaSupportedProviderInteroperabilityConfiguration"/> 
		/// object present in the <see cref="InteroperabilityConnection"/>.<see cref="IList{ValneviaInteroperabilityConfiguration}"/>.
		/// </summary>
		public string ServerEndpoint {
			get => _serverEndpoint;
			set {
				ChangeProperty(ref _serverEndpoint, value);
				foreach (var item in InteroperabilityConnection.InteroperabilityConfigurations.OfType<ValneviaSupportedProviderInteroperabilityConfiguration>())
					item.EndpointUrl = value;
				ValidateFields();
			}
		}
		/// <summary>
		/// The server username of the chosen EHR platform.
		/// <br/>References the <see cref="ValneviaSupportedProviderInteroperabilityConfiguration.EndpointUsername"/> of the first <see cref="ValneviaSupportedProviderInteroperabilityConfiguration"/> 
		/// object present in the <see cref="InteroperabilityConnection"/>.<see cref="IList{ValneviaInteroperabilityConfiguration}"/>.
		/// </summary>
		public string ServerUsername {
			get => _serverUsername;
			set {
				ChangeProperty(ref _serverUsername, value);
				foreach (var item in InteroperabilityConnection.InteroperabilityConfigurations.OfType<ValneviaSupportedProviderInteroperabilityConfiguration>())
					item.EndpointUsername = value;
				ValidateFields();
			}
		}
		/// <summary>
		/// The password of the chosen EHR platform.
		/// <br/>References the <see cref="ValneviaSupportedProviderInteroperabilityConfiguration.EndpointPassword"/> of the first <see cref="ValneviaSupportedProviderInteroperabilityConfiguration"/> 
		/// object present in the <see cref="InteroperabilityConnection"/>.<see cref="IList{ValneviaInteroperabilityConfiguration}"/>.
		/// </summary>
		public string ServerPassword {
			get => _serverPassword;
			set {
				_serverPassword = value;
				foreach (var item in InteroperabilityConnection.InteroperabilityConfigurations.OfType<ValneviaSupportedProviderInteroperabilityConfiguration>())
					item.EndpointPassword = value;
				ValidateFields();
			}
		}
		/// <summary>
		/// Gets or sets the title of the app's window.
		/// </summary>
		public string Title {
			get => _title;
			set => ChangeProperty(ref _title, value);
		}
		public bool IsLoading {
			get => _isLoading;
			set {
				ChangeProperty(ref _isLoading, value);
				NotifyPropertyChanged(nameof(IsConfirmEnabled));
				NotifyPropertyChanged(nameof(IsCancelEnabled));
				NotifyPropertyChanged(nameof(IsDeleteEnabled));
			}
		}
		public bool IsConfirmEnabled {
			get => _isConfirmEnabled && !_isLoading;
			set => ChangeProperty(ref _isConfirmEnabled, value);
		}
		public bool IsCancelEnabled => !IsLoading;
		public bool IsDeleteEnabled => !IsLoading && IsDeleteButtonVisible;
		public bool IsDeleteButtonVisible {
			get => _isDeleteButtonVisible;
			set => ChangeProperty(ref _isDeleteButtonVisible, value);
		}

		#endregion public properties

		#region Commands
		public SimpleCommand ConfirmCommand => _confirmCommand ?? (_confirmCommand = new SimpleCommand(async () => {
			IsLoading = true;

			var saveResult = await _unitOfWork!.SaveConnection(InteroperabilityConnection);
			if (saveResult.IsSuccessful) {
				await _settingService.UpdateSettingAsyncTask(SettingKey.Interoperability_Connection_Id, true, saveResult.EntityId);
				_popupService!.ClosePopup(false);
				_valneviaMessageBox!.ShowInfoMessage(AppResources2.CustomInteroperabilitySetupSuccess);
			} else {
				if (saveResult.Exception != null)
					ValneviaLogger.WriteErrorLog(saveResult.Exception);

				_valneviaMessageBox!.ShowErrorMessage(AppResources2.CustomInteroperabilityFailure);
				IsLoading = false;
			}
		}));
		public SimpleCommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new SimpleCommand(() => {
			if (ValneviaMessageBox.Instance.AskForConfirmationDialog(AppResources2.ConfirmInteroperabilityDelete)) {
				IsLoading = true;
				Application.Current.Dispatcher.BeginInvoke(new Func<Task>(async () => {
					await _unitOfWork!.DeleteConnection(InteroperabilityConnection);
					await _settingService.ResetSettingToDefaultAsyncTask(SettingKey.Interoperability_Connection_Id);
					ExitAndReturnToEhrManager();
				}));
			}
		}));
		public SimpleCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new SimpleCommand(ExitAndReturnToEhrManager));
		#endregion Commands

		#region Methods
		/// <summary>
		/// Loads the EHR from database if it already exists.
		/// </summary>
		/// <returns>Result of the operation</returns>
		public async Task Load(int interoperabilityConnectionId) {
			IsLoading = true;
			// if the connection exists, it takes it from the database
			if (interoperabilityConnectionId > 0) {
				IsDeleteButtonVisible = true;
				InteroperabilityConnection = await _unitOfWork!.GetConnection(interoperabilityConnectionId);

				if (InteroperabilityConnection == null) {
					_valneviaMessageBox!.ShowErrorMessage(AppResources.EHRNotPresent);
					ExitAndReturnToEhrManager();
					return;
				}

				Title = AppResources.EditEHR;
				if (InteroperabilityConnection.InteroperabilityConfigurations.Count > 0) {
					ValneviaSupportedProviderInteroperabilityConfiguration configuration = InteroperabilityConnection.InteroperabilityConfigurations[0] as ValneviaSupportedProviderInteroperabilityConfiguration;
					if (configuration != null) {
						ServerEndpoint = configuration.EndpointUrl!;
						ServerUsername = configuration.EndpointUsername!;
						ServerPassword = configuration.EndpointPassword!;
					}
				}
			}
			IsLoading = false;
		}
		/// <summary>
		/// Close the current popup and returns to the EHR Manager one.
		/// </summary>
		private void ExitAndReturnToEhrManager() {
			_popupService!.ClosePopup();
			_popupService.ShowNewPopup(IPopupService.Control.EHR_MANAGER, PopupType.GENERAL_POPUP);
		}
		/// <summary>
		/// Validation method to enable the confirm button when every needed field has been
		/// filled.
		/// </summary>
		private void ValidateFields() => IsConfirmEnabled = !string.IsNullOrEmpty(value: ServerEndpoint) && !string.IsNullOrEmpty(value: ServerUsername);
		#endregion Methods
	}
}
