/*
 * Opens the BC agent management popup, passing the agent and measure units already in use to a new
 * view model that becomes its data context.
 */
using DrataRa.ViewModels;

namespace DrataRa.Views;

public partial class BcAgentManagementPopup : DesertUserControl
{
    public BcAgentManagementPopup(
        int? alreadyUsedBcAgentId = null,
        int? alreadyUsedBcAgentMeasureUnit = null,
        int? alreadyUsedConcentrationMeasureUnit = null)
    {
        InitializeComponent();
        DataContext = new BcAgentManagementPopupViewModel(
            alreadyUsedBcAgentId,
            alreadyUsedBcAgentMeasureUnit,
            alreadyUsedConcentrationMeasureUnit);
    }
}
