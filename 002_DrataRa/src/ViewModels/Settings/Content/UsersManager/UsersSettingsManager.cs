/*
 * Opens the modal user dialogs over the main window and copies their results back to the caller.
 * NewUser and EditUser both use CreateUserSettingsViewModel and return true only when the dialog
 * result is true, with a null result counting as false. EnablePasswordRequest wires the password
 * window's change event and close callback to a PasswordRequestViewModel and reports the password
 * only when confirmed. The window field holds the dialog opened most recently.
 */
using System.Linq;
using System.Windows;
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using DrataRa.Enums;
using DrataRa.Helpers.Enums;
using DrataRa.Services;
using DrataRa.Services.UnitsOfWork;
using DrataRa.ViewModels.Settings.Content.ModalWindows;
using DrataRa.Views;

namespace DrataRa.ViewModels.Settings.Content.UsersManager;

public class UsersSettingsManager
{
	private Window window;
	
	private readonly IUserUnitOfWork unitOfWork;
	
	public UsersSettingsManager(IUserUnitOfWork userUnitOfWork)
	{
		unitOfWork = userUnitOfWork;
	}
	
	public bool NewUser(out SyviVia.AdditionalModels.User user)
	{
		window = new CreateUserSettingsWindow();

		var viewModel = new CreateUserSettingsViewModel(unitOfWork);
		window.DataContext = viewModel;
		window.Owner = Application.Current.MainWindow;

		if (VersionUtility.IsNetVersion)
		    viewModel.Roles = EnumsLists.UserTypeList.Skip(1)
		                                 .OrderBy(e => e.LocalizedDescription).ToList();

		var showDialogResult = window.ShowDialog();

		// A new user object is returned on every path, but its fields are filled only when the
		// dialog returns true.
		user = new SyviVia.AdditionalModels.User();

		if (!showDialogResult.HasValue)
		    return false;

		if (showDialogResult.Value)
		{
			user.Username = viewModel.UserName;
			user.Password = viewModel.Password;
			user.PasswordHint = viewModel.PasswordHint;
			user.UserType = viewModel.Role.EnumElement;
		}

		return showDialogResult.Value;
	}

	public bool EditUser(SyviVia.AdditionalModels.User user, ref string newPassword, ref string newPasswordHint)
	{
		window = new EditUserSettingsWindow();

		var viewModel = new CreateUserSettingsViewModel(unitOfWork);
		viewModel.UserName = user.Username;
		viewModel.Role = EnumHelper.GetItemFromList<UserType>(user.UserType);
		viewModel.Password = user.Password;
		viewModel.PasswordHint = user.PasswordHint;
		// Role changes are blocked when VersionUtility.IsNetVersion is true and for the user whose
		// Id equals UserHelper.SelectedUserID.
		viewModel.IsPossibleChangeRole = !VersionUtility.IsNetVersion &&
		                                 user.Id != UserHelper.SelectedUserID;

		window.DataContext = viewModel;
		window.Owner = Application.Current.MainWindow;
		var showDialogResult = window.ShowDialog();

		if (!showDialogResult.HasValue)
		    return false;

		if (showDialogResult.Value)
		{
			user.Username = viewModel.UserName;
			user.UserType = viewModel.Role.EnumElement;

			// The output password and hint keep their incoming values unless the password was
			// modified in the dialog.
			if (viewModel.IsModifiedPasswordOnEditing)
			{
				newPassword = viewModel.ModifiedPasswordOnEditing;
				newPasswordHint = viewModel.PasswordHint;
			}
		}

		return showDialogResult.Value;
	}

	public bool EnablePasswordRequest(string formCaption, out string password)
	{
		password = "";
		window = new PasswordRequestWindow();

		var viewModel = new PasswordRequestViewModel();
		window.DataContext = viewModel;
		viewModel.CreationConfirmMessageText = formCaption;
		(window as PasswordRequestWindow).OnChangePassword += viewModel.PasswordChanged;
		window.Owner = Application.Current.MainWindow;
		viewModel.OnCloseWindow += (window as PasswordRequestWindow).CloseWindow;
		window.ShowDialog();

		if (viewModel.ConfirmedPassword)
		{
			password = viewModel.Password;

			return true;
		}

		return false;
	}
}
