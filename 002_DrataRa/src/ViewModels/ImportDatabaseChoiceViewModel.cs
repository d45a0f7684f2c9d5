using SyviVia.Enums;
using DrataRa.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.Services;
using DrataRa.Model.Services;
using DrataRa.Models.Import;
using DrataRa.Services;
using DrataRa.ViewModels.Import;
using DrataRa.Views.Import;

namespace DrataRa.ViewModels
{
    /// <summary>
    /// The import hub: the databases this program imports from (the legacy archives found on this PC and a
    /// ValneviaSpiro 1.x database file), each opening the import that reads it; the importer program (SylaFen) opens a turbine .dat file.
    /// </summary>
    public class ImportDatabaseChoiceViewModel : DesertViewModel
    {
        private readonly IFileDialogService _fileDialogService;

        /// <summary>The importer program's (SylaFen's) form: the file dialog service comes from the container.</summary>
        public ImportDatabaseChoiceViewModel() : this(DrataRaDependencyInjector.Instance.Resolve<IFileDialogService>())
        {
        }

        public ImportDatabaseChoiceViewModel(IFileDialogService fileDialogService)
        {
            _fileDialogService = fileDialogService;
            ImportFiles =
            [
                new ImportFileItem { Title = "winspiroPRO", FileType = ImportFileType.WSP_LEGACY_DB, FileExtension = ".wdb", IsSelected = true },
                new ImportFileItem { Title = "ValneviaSpiro 1.x", FileType = ImportFileType.MIRSPIRO_DB, FileExtension = ".db" }
            ];
            SelectedImportFiles = ImportFiles[0];
        }

        /// <summary>Raised when the view of the opened import is loaded: from then on the 32-bit importer (SylaFen) stays open.</summary>
        public event EventHandler OnImportComponentLoadedFor32BitImporter;

        public ImportFileItem[] ImportFiles { get; }

        public ImportFileItem SelectedImportFiles { get; set; }

        public SimpleCommand CancelCommand => new(() => PopupUtility.ClosePopup(false));

        public SimpleCommand ImportCommand => new(Import);

        private void Import()
        {
            if (SelectedImportFiles != null)
                ImportFile(SelectedImportFiles.FileType);
        }

        /// <summary>Opens the import of the given kind of file.</summary>
        public void ImportFile(ImportFileType fileType)
        {
            switch (fileType)
            {
                case ImportFileType.WSP_LEGACY_DB:
                    PopupUtility.ClosePopup(false);
                    PopupUtility.ShowNewPopup(new ImportDatabaseInfoChoiceUserControl { DataContext = new ImportDbListViewModel() }, PopupType.IMPORTDATABASE_POPUP);
                    break;
                case ImportFileType.MIRSPIRO_DB:
                    var lastPath = SettingService.GetString(SettingKey.Import_ValneviaSpiroDb_Last_Path, false);
                    var file = _fileDialogService.OpenFile(lastPath, new FileDialogFilter("ValneviaSpiro 1.x", ["db"]));
                    if (file == null)
                        return;
                    SettingService.UpdateSetting(SettingKey.Import_ValneviaSpiroDb_Last_Path, false, file.Directory);
                    PopupUtility.ClosePopup(false);
                    PopupUtility.ShowNewPopup(new ImportValneviaSpiro1xDatabaseUserControl(false, file.FullPath), PopupType.IMPORTDATABASE_POPUP);
                    break;
                case ImportFileType.TurbineDatFile:
                    // The chosen file goes to the legacy archive import as its only entry.
                    var datFile = _fileDialogService.OpenFile(null, new FileDialogFilter("Turbine", ["dat"]));
                    if (datFile == null)
                        return;
                    var element = new ImportDatabaseListElementViewModel { FileContent = datFile, IsChecked = true };
                    var importControl = new ImportDatabaseInfoChoiceUserControl { DataContext = new ImportDbListViewModel(element) };
                    importControl.Loaded += (_, _) => OnImportComponentLoadedFor32BitImporter?.Invoke(this, EventArgs.Empty);
                    PopupUtility.ShowNewPopup(importControl, PopupType.IMPORTDATABASE_POPUP);
                    break;
            }
        }
    }
}
