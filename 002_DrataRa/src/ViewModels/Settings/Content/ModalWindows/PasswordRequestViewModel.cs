/*
 * Backs a password prompt. The window reports each typed password through PasswordChanged, and
 * Confirm is enabled only for a non-empty password. Confirm or Cancel records the outcome in
 * ConfirmedPassword, then raises OnCloseWindow for the window to close itself.
 */
using System;
using DrataRa.Services.UnitsOfWork;

namespace DrataRa.ViewModels.Settings.Content.ModalWindows;

internal class PasswordRequestViewModel : DesertViewModel
{
	private string password = string.Empty;
	private bool isConfirmEnabled;

	public event Action OnCloseWindow;

	public bool ConfirmedPassword { get; private set; }

	public SimpleCommand ConfirmCommand => new (Confirm);
	public SimpleCommand CancelCommand => new (Cancel);

	void Confirm()
	{
		ConfirmedPassword = true;
		OnCloseWindow?.Invoke();
	}
	
	void Cancel()
	{
		ConfirmedPassword = false;
		OnCloseWindow?.Invoke();
	}

	public void PasswordChanged(string password)
	{
		Password = password;
	}

	public bool IsConfirmEnabled
	{
		get => isConfirmEnabled;
		set
		{
			if (value == isConfirmEnabled) return;
			ChangeProperty(ref isConfirmEnabled, value);
		}
	}

	public string Password
	{
		get => password;
		set
		{
			if (password == value) return;
			// Set before the password field changes, so an empty or null value disables Confirm.
			IsConfirmEnabled = !string.IsNullOrEmpty(value);
			ChangeProperty(ref password, value);
		}
	}

	public string CreationConfirmMessageText { get; set; } = string.Empty;
}
