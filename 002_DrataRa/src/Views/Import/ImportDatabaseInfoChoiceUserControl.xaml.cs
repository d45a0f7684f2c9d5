// Choice of the legacy archive to import and progress of its import (DataContext: ImportDbListViewModel).
namespace DrataRa.Views.Import;

public partial class ImportDatabaseInfoChoiceUserControl : DesertUserControl
{
    public ImportDatabaseInfoChoiceUserControl()
    {
        InitializeComponent();
    }
}
