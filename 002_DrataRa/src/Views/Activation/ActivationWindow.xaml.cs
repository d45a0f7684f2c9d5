// Window of the software activation (DataContext: the activation view model, set by ActivationManager); CloseWindow ends it with the outcome.
using System.Windows;
using DrataRa.Enums;

namespace DrataRa.Views.Activation;

public partial class ActivationWindow : Window
{
    public ActivationWindow(bool isFirstUser, UserLoginType userLoginType)
    {
        InitializeComponent();
    }

    /// <summary>Closes the dialog with the activation outcome as its result.</summary>
    public void CloseWindow(bool result)
    {
        DialogResult = result;
    }
}
