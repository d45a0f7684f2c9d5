/*
 * Asks whether to import an older ValneviaSpiro 1.x database. Once started, it hands the work to a
 * ValneviaSpiroImportViewModel resolved from the dependency injector. Initialize must run first to
 * supply the path and the opening mode.
 */
using System;
using DrataRa.Services;
using ValneviaUtilities.ViewModels;
using ZalvaZa;
using System.Windows;
using BradeRio;
using SyviVia.Model;
using DrataRa.Helpers.Services;
using SyviVia.Enums;
using ValneviaUtilities;
using DrataRa;
using DrataRa.Utilities;

namespace DrataRa.ViewModels.Import {
	public class ImportValneviaSpiro1xDatabaseQuestionViewModel : DesertViewModel {
		#region private fields
		string _dbPath = String.Empty;
		bool _openedAutomatically;
		/// <summary>
		/// Starts as the inverse of the stored ask-for-import setting, which is read with false as
		/// its default.
		/// </summary>
		bool _doNotAskAgain = !SettingService.GetBoolean(SettingKey.Ask_For_MIRSPIRO_1x_Database_Import, false);
		bool _isQuestionViewVisible = true;

		DrataRa.Services.ValneviaSpiroImportViewModel _valneviaSpiroImportViewModel;
		#endregion
		#region public methods

		internal void Initialize(bool openedAutomatically, string dbPath) {
			_dbPath = dbPath;
			_openedAutomatically = openedAutomatically;

			// When the popup was not opened automatically, the question is skipped and the import
			// starts at once.
			if (!openedAutomatically)
				StartImport();
		}
		#endregion
		#region public properties
		public bool DoNotAskAgain {
			get => _doNotAskAgain;
			set {

				ChangeProperty(ref _doNotAskAgain, value);
				// Stores the inverse value, so ticking the box turns the stored ask setting off.
				// The write is started without being awaited.
				SettingService.UpdateSettingAsync(SettingKey.Ask_For_MIRSPIRO_1x_Database_Import, true, !value);
			}
		}

		public bool IsQuestionViewVisible {
			get => _isQuestionViewVisible;
			set => ChangeProperty(ref _isQuestionViewVisible, value);
		}

		public DrataRa.Services.ValneviaSpiroImportViewModel ValneviaSpiroImportViewModel {
			get => _valneviaSpiroImportViewModel;
			set => ChangeProperty(ref _valneviaSpiroImportViewModel, value);
		}
		#endregion

		#region commands
		public SimpleCommand CheckCommand => new SimpleCommand(() => { DoNotAskAgain = !DoNotAskAgain; });
		public static SimpleCommand ExitCommand => new SimpleCommand(() => { PopupUtility.ClosePopup(); });
		public SimpleCommand StartImportCommand => new SimpleCommand(StartImport);
		#endregion


		/// <summary>
		/// Hides the question, then initializes the resolved view model before starting the import
		/// with the saved path.
		/// </summary>
		private void StartImport() {
			IsQuestionViewVisible = false;
			ValneviaSpiroImportViewModel = DrataRaDependencyInjector.Instance.Resolve<DrataRa.Services.ValneviaSpiroImportViewModel>();
			ValneviaSpiroImportViewModel.Initialize(_openedAutomatically);
			ValneviaSpiroImportViewModel.StartImport(_dbPath);
		}
	}
}
