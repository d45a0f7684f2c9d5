// Question and progress of the import of a ValneviaSpiro 1.x database (DataContext: ImportValneviaSpiro1xDatabaseQuestionViewModel).
using DrataRa.ViewModels.Import;

namespace DrataRa.Views.Import;

public partial class ImportValneviaSpiro1xDatabaseUserControl : DesertUserControl
{
    public ImportValneviaSpiro1xDatabaseUserControl(bool openedAutomatically, string dbPath)
    {
        InitializeComponent();
        var viewModel = new ImportValneviaSpiro1xDatabaseQuestionViewModel();
        DataContext = viewModel;
        viewModel.Initialize(openedAutomatically, dbPath);
    }
}
