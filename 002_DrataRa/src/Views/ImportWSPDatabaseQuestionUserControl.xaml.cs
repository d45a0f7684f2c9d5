using DrataRa.ViewModels;

namespace DrataRa.Views;

/// <summary>
/// Interaction logic for ImportWSPDatabaseQuestionUserControl.xaml
/// </summary>
public partial class ImportWSPDatabaseQuestionUserControl : DesertUserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ImportWSPDatabaseQuestionUserControl"/> class.
    /// </summary>
    public ImportWSPDatabaseQuestionUserControl()
    {
        InitializeComponent();
        DataContext = new ImportDatabaseQuestionViewModel();
    }
}
