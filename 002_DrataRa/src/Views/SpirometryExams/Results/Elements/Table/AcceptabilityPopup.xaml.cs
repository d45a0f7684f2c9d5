// Acceptability of a trial (DataContext: AcceptabilityPopupViewModel): the trial, FVC and FEV1 verdicts and the quality messages.
using DrataRa.Views;

namespace DrataRa.Views.SpirometryExams.Results.Elements.Table;

public partial class AcceptabilityPopup : DesertUserControl
{
    public AcceptabilityPopup()
    {
        InitializeComponent();
    }
}
