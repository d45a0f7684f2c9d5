using DrataRa.Model.Services;
using ValneviaUtilities.ViewModels;

namespace DrataRa.ViewModels.Import {
	/// <summary>One legacy database found on the PC, as the import list shows it; the user checks the one to import.</summary>
	public class ImportDatabaseListElementViewModel : BaseViewModel {
		private bool _isChecked;

		public bool IsChecked {
			get { return this._isChecked; }
			set { ChangeProperty(ref this._isChecked, value); }
		}

		public string DatabaseSize { get; set; }
		public string winspiroApplication { get; set; }
		public string DatabaseVersion { get; set; }
		public string PatientCount { get; set; }
		public string TrialCount { get; set; }
		public FileDialogResult FileContent { get; set; }
	}
}
