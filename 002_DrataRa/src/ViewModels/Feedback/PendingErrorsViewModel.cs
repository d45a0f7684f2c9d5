using SyviVia.Enums;
using ValneviaUtilities;
using System;
using DrataRa.Helper.Utilities;
using DrataRa.Helpers.Services;
using System.Threading.Tasks;

namespace DrataRa.ViewModels.Feedback {
	/// <summary>
	/// ViewModel of the PendingErrors window which is displayed when any error log is present within an installation, and send the error
	/// log to the API if the user accepts to do so.
	/// </summary>
	internal class PendingErrorsViewModel : DesertViewModel {
		#region Private fields
		private bool _isLoading;
		private bool _doNotShowAnyMore;
		#endregion Private fields

		#region Events
		public event Action OnCloseWindows;
		#endregion Events

		#region Properties
		public bool IsLoading {
			get => _isLoading;
			set => ChangeProperty(ref _isLoading, value);
		}
		public bool DoNotShowAnyMore {
			get => _doNotShowAnyMore;
			set => ChangeProperty(ref _doNotShowAnyMore, value);
		}
		#endregion Properties

		#region Commands
		/// <summary>
		/// When the confirm command is executed, it starts the sending operation, saving the current window's settings 
		/// after awaiting for it to end, changing the loading control and requesting to close the windows with the actual
		/// parent <see cref="ExceptionManagerWindow"/> instance.
		/// </summary>
		public SimpleCommand ConfirmCommand => new SimpleCommand(async () => {
			IsLoading = true;
			await Task.Delay(3000);

			ValneviaSpiroProLicenseConfigFile file = ValneviaSpiroProLicenseConfigFile.GetFileFromDefaultPath(throwIfNotExists: true);
			file.ParticipatesToImprovementProgram = true;
			await file.WriteFileToDefaultPathAsync();

			await PendingErrorsUtility.SendPendingErrorsToWebApi();

			SaveSettings();
			IsLoading = false;
			OnCloseWindows?.Invoke();
		});
		/// <summary>
		/// When the cancel command is executed, it saves the current windows settings and requests to close the windows with the actual
		/// parent <see cref="ExceptionManagerWindow"/> instance.
		/// </summary>
		public SimpleCommand CancelCommand => new SimpleCommand(() => {
			SaveSettings();
			OnCloseWindows?.Invoke();
		});
		#endregion Commands

		#region Methods

		/// <summary>
		/// Method that saves the settings recognized by this window.
		/// </summary>
		private void SaveSettings() {
			if (DoNotShowAnyMore)
				SettingService.UpdateSetting(SettingKey.ShowPendingErrorWindow, false, false);
		}
		#endregion Methods
	}
}
