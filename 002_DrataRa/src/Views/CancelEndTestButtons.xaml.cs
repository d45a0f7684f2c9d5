// The two buttons under a real-time test: cancel the test, and save (end) it.
namespace DrataRa.Views;

public partial class CancelEndTestButtons : DesertUserControl
{
    public CancelEndTestButtons()
    {
        InitializeComponent();
    }
}
