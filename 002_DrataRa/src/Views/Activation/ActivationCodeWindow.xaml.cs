// Window asking for the activation code: OnCompleteCode checks the code typed; the window closes only when the check passes.
using System.Windows;

namespace DrataRa.Views.Activation;

public partial class ActivationCodeWindow : Window
{
    public ActivationCodeWindow()
    {
        InitializeComponent();
    }

    /// <summary>Checks a code typed; true when it activates the software.</summary>
    public event Func<string, bool> OnCompleteCode;

    private void Confirm_Click(object sender, RoutedEventArgs e)
    {
        if (OnCompleteCode?.Invoke(codeBox.Text.Trim()) == true)
            DialogResult = true;
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
    }
}
