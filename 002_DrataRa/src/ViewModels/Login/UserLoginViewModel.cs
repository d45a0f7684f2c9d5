/*
 * Extends the user view model with display text for one entry in the login list, plus a command
 * that marks the entry as selected.
 */
using DrataRa.ViewModels.User;

namespace DrataRa.ViewModels.Login;

public class UserLoginViewModel : UserViewModel
{
    private bool _isSelected = false;
    public UserLoginViewModel()
    {
        SelectUserCommand = new SimpleCommand(SelectUser);
    }

    /// <summary>
    /// Takes the first character, e.g. "admin" gives "a"; a null Username gives null.
    /// </summary>
    public string UserNameInitialText => Username?.Substring(0, 1);
    public string UserNameText => Username;
    public string UserRoleText { get; set; }

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            _isSelected = value;
            ChangeProperty(ref _isSelected, value);
        }
    }

    public bool IsLast { get; set; }

    public SimpleCommand SelectUserCommand { get; }

    private void SelectUser()
    {
        IsSelected = true;
    }
}
