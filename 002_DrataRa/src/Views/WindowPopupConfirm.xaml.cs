/*
 * Confirmation popup tied to an owner window; releasing either button fires its callback, if one
 * is set, then closes the popup.
 */
namespace DrataRa.Views;

using System.Windows;

public partial class WindowPopupConfirm : Window
{
	public EventHandler? OnConfirm;
	public EventHandler? OnCancel;

	public WindowPopupConfirm(Window owner)
	{
		InitializeComponent();
		Owner = owner;
	}

	private void SaveButton_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
	{
		// Handlers run before Close, while the popup is still open.
		OnConfirm?.Invoke(this, new());
		Close();
	}

	private void DesertImagelessButton_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
	{
		OnCancel?.Invoke(this, new());
		Close();
	}
}
