// Feedback form: rating and text sent to the maker (DataContext: FeedbackViewModel).
using DrataRa.ViewModels.Feedback;

namespace DrataRa.Views.Feedback;

public partial class FeedbackUserControl : DesertUserControl
{
    public FeedbackUserControl()
    {
        InitializeComponent();
        DataContext = new FeedbackViewModel();
    }
}
