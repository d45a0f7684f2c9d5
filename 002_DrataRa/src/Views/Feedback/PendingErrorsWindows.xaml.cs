// Asks whether to send the error logs left by earlier runs (DataContext: PendingErrorsViewModel).
using System.Windows;
using DrataRa.ViewModels.Feedback;

namespace DrataRa.Views.FeedBack;

public partial class PendingErrorsWindows : Window
{
    public PendingErrorsWindows()
    {
        InitializeComponent();
        var viewModel = new PendingErrorsViewModel();
        viewModel.OnCloseWindows += Close;
        DataContext = viewModel;
    }
}
