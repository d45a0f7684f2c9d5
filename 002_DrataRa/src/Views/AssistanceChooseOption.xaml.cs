// Help menu popup: remote assistance, the manuals or a support ticket (DataContext: AssistanceChooseOptionViewModel).
using System.Windows;
using DrataRa.ViewModels.Assistance;

namespace DrataRa.Views;

public partial class AssistanceChooseOption : DesertUserControl
{
    /// <summary>
    /// The view model is created here rather than resolved, and it stays the DataContext for the
    /// control's lifetime.
    /// </summary>
    private readonly AssistanceChooseOptionViewModel _viewModel = new();

    public AssistanceChooseOption()
    {
        InitializeComponent();
        DataContext = _viewModel;
    }

    private void TeamViewerClick(object sender, RoutedEventArgs e) => _viewModel.OpenTeamViewer();

    private void ManualsClick(object sender, RoutedEventArgs e) => _viewModel.OpenManuals();

    /// <summary>
    /// Event handlers must return void, so this one is async void. The click returns to the
    /// dispatcher at the first incomplete await inside CreateTicket.
    /// </summary>
    private async void TicketClick(object sender, RoutedEventArgs e) => await _viewModel.CreateTicket();
}
