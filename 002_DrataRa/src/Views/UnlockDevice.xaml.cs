// Panel of the main window that asks for the PIN of a locked device: Show tells how many attempts are left and calls
// back with the PIN typed (and whether to remember it), or the cancel action.
using System.Windows;

namespace DrataRa.Views;

public partial class UnlockDevice : DesertUserControl
{
    private Action<string, bool> _onConfirm;
    private Action _onCancel;

    public UnlockDevice()
    {
        InitializeComponent();
        Visibility = Visibility.Collapsed;
    }

    public static UnlockDevice Instance => MainWindow.Instance.unlockDevice;

    public void Show(byte attemptsLeft, Action<string, bool> onConfirm, Action onCancel)
    {
        _onConfirm = onConfirm;
        _onCancel = onCancel;
        attemptsText.Text = attemptsLeft.ToString();
        pinBox.Clear();
        rememberPin.IsChecked = false;
        Visibility = Visibility.Visible;
        pinBox.Focus();
    }

    /// <summary>Hides the panel without calling back (the device went away).</summary>
    public void Close() => Visibility = Visibility.Collapsed;

    private void Confirm_Click(object sender, RoutedEventArgs e)
    {
        Visibility = Visibility.Collapsed;
        _onConfirm?.Invoke(pinBox.Password, rememberPin.IsChecked == true);
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        Visibility = Visibility.Collapsed;
        _onCancel?.Invoke();
    }
}
