// Choice of the kind of an oximetry test (DataContext: OxiResultsViewModel).
namespace DrataRa.Views.OximetryExam.Results;

public partial class ChangeOxyTypePopup : DesertUserControl
{
    public ChangeOxyTypePopup()
    {
        InitializeComponent();
    }
}
