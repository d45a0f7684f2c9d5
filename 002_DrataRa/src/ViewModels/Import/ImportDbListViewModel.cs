/*
 * Lists legacy winspiroPRO databases and starts the import of the one the user checks. Without an
 * argument, the constructor scans installed winspiroPRO programs for a winspiroPRO.wdb in each
 * install folder. The user can also add a file through a dialog. Both paths go through
 * SetDbElementList, which opens the database, reads its counts and adds a row only when the checks
 * pass. Confirm requires exactly one checked row and hands its file to a new import view model.
 */
using System.Collections.ObjectModel;
using ValneviaUtilities.ViewModels;
using System.Windows;
using System.Windows.Forms;
using ZalvaZa;
using System.Collections.Generic;
using DrataRa.Services;
using System.IO;
using ValneviaUtilities;
using DrataRa.Model.Services;
using SyviVia.Model;
using DrataRa.Interfaces.Services;
using DrataRa.Properties;
using DrataRa.Utilities;
using InstalledProgramUtility = DrataRa.Utilities.InstalledProgramUtility;
using System;
using DrataRa.Views;
using System.Linq;

namespace DrataRa.ViewModels.Import {
	public class ImportDbListViewModel :BaseViewModel {
		/// <summary>
		/// Each SetDbElementList call overwrites this field, so it holds the information of the
		/// last database examined.
		/// </summary>
		public DatabaseGetInformations dbinfo;
		private ObservableCollection<ImportDatabaseListElementViewModel> _items;
		private LegacyWinSpiroProArchiveImportViewModel _importViewModel;
		private bool _isImportVisible;
		private bool _isNoDbVisible;

		private bool isStartupDbImport;

		/// <summary>
		/// When an element is given, Items holds only that element and no scan runs. The Items
		/// getter creates the collection on the first Add.
		/// </summary>
		public ImportDbListViewModel(ImportDatabaseListElementViewModel listElement = null) {
			if (listElement != null)
				Items.Add(listElement);
			else
				Items = new ObservableCollection<ImportDatabaseListElementViewModel>(WinspiroList());
			if(!Items.Any())
				this.IsNoDbVisible = true;
		}

		public ObservableCollection<ImportDatabaseListElementViewModel> Items {
			get { return this._items ?? (this._items = new ObservableCollection<ImportDatabaseListElementViewModel>()); }
			set { this._items = value; }
		}

		public LegacyWinSpiroProArchiveImportViewModel ImportViewModel {
			get { return this._importViewModel; }
			set {
				// Set before the change whatever the value, so even assigning null shows the
				// import area.
				IsImportVisible= true;
				ChangeProperty(ref this._importViewModel, value);
			}
		}

		public bool IsImportVisible {
			get { return this._isImportVisible; }
			set { ChangeProperty(ref this._isImportVisible, value); }
		}

		public bool IsNoDbVisible {
			get { return this._isNoDbVisible; }
			set { ChangeProperty(ref this._isNoDbVisible, value); }
		}

		public bool IsStartupDbImport {
			get => isStartupDbImport;
			set => ChangeProperty(ref isStartupDbImport, value);
		}

		public SimpleCommand CancelCommand {
			get {
				return new SimpleCommand(() => {
					PopupUtility.ClosePopup();
				});
			}
		}

		public SimpleCommand ConfirmCommand {
			get { return new SimpleCommand(this.Confirm); }
		}

		public RelayCommand ChooseFileCommand {
			get { return new RelayCommand(this.ChooseFile); }
		}

		private async void Confirm() {
			var totalSelected = Items.Count(item => item.IsChecked);
			// No checked rows and several checked rows are rejected with different messages, so
			// Single below finds exactly one row.
			if (totalSelected == 0 || totalSelected >1) {
				ValneviaMessageBox.Instance.ShowModal(totalSelected == 0 ? AppResources1.NoDbSelected : AppResources1.SelectOneDbOnly);
				return;
			}

			ImportViewModel = new LegacyWinSpiroProArchiveImportViewModel {
				ImportFileChoiceResult = Items.Single(item => item.IsChecked).FileContent,
				IsValneviaStartupImport = IsStartupDbImport
			};
			await ImportViewModel.StartOperation(true);
		}

		private void ChooseFile(object obj) {
			string fileName = String.Empty;
			using (var openFileDialog = new OpenFileDialog {Filter = AppResources1.WinSpiroDB + @"|*.wdb"}) {
				var result = openFileDialog.ShowDialog();
				if (result == DialogResult.OK) {
					fileName = openFileDialog.FileName;
					var dbList = new List<ImportDatabaseListElementViewModel>();
					// A chosen file is checked against the first installed winspiroPRO program
					// found. With no installation, the pick adds nothing.
					List<winspiroApplicationInfo> appList = InstalledProgramUtility.CheckAppInstallations("winspiroPRO");
					if (appList.Count > 0) {
						SetDbElementList(dbList, fileName, appList[0]);
						dbList.ForEach(i => Items.Add(i));
						// Reflects only whether this pick added a row, not rows added earlier.
						IsNoDbVisible = dbList.Count == 0;
					}
				}
			}
		}
		private List<ImportDatabaseListElementViewModel> WinspiroList() {
			var list = new List<ImportDatabaseListElementViewModel>();
			foreach (var app in InstalledProgramUtility.CheckAppInstallations("winspiroPRO")) {
				var dbPath = app.AppPath+ "\\winspiroPRO.wdb";
				if (!File.Exists(dbPath))
					continue;
				SetDbElementList(list, dbPath, app);
			}
			return list;
		}

		private void SetDbElementList(List<ImportDatabaseListElementViewModel> elementsList, string dbPath, winspiroApplicationInfo appInfo) {
			var dbdirectory = ValneviaFilePaths.ValneviaSpiroImportPendingPath;
			var db = new LegacyWinspiroProDatabase(dbPath, "LEGACY_DB_PASSWORD_PLACEHOLDER", dbdirectory);
			dbinfo = db.GetDatabaseInfo(dbPath);
			// Rows are added only for databases with at least one patient and whose AppVersion[0],
			// converted to Int64, is at least 3.
			if (dbinfo.PatientCount > 0 && Convert.ToInt64(appInfo.AppVersion[0]) >= 3) {
				FileDialogResult file = new FileDialogResult(dbPath, appInfo.AppPath, "winspiroPRO.wdb", ".wdb");
				FileInfo info = new FileInfo(dbPath);
				// Integer division by 1,048,576 gives whole mebibytes, truncated: a 5,500,000-byte
				// file shows as 5.
				Int64 size = info.Length / 1048576;
				var dbSize = Convert.ToString(size);
				elementsList.Add(new ImportDatabaseListElementViewModel {
					DatabaseSize = dbSize,
					winspiroApplication = appInfo.AppName,
					DatabaseVersion = dbinfo.WinspiroProVersion,
					PatientCount = dbinfo.PatientCount.ToString(),
					TrialCount = dbinfo.TrialCount.ToString(),
					FileContent = file
				});
			}

		}

	}
}
