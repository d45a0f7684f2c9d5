/*
 * Loads every user through a unit of work when constructed, wraps each in a UserLoginViewModel and
 * selects the first, which also fills the hint text. The entry command checks the typed password
 * for the selected user, first against the stored password and then against the recovery password
 * from the activation service. On success it writes the user id to the shared
 * UserHelper.SelectedUserID, raises the login-success event and calls OnClose with true. On
 * failure it calls OnPasswordError.
 */
using System.Collections.Generic;
using System.Linq;
using DrataRa.Enums;
using DrataRa.Helper;
using DrataRa.Helpers.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.UnitsOfWork;
using DrataRa.Services.Activation;

namespace DrataRa.ViewModels.Login;

public class LoginUsersManagerViewModel : DesertViewModel
{
    /// <summary>
    /// Both callbacks are invoked with ?., so an unassigned one is skipped.
    /// </summary>
    public Action<bool> OnClose = null!;
    public Action OnPasswordError = null!;
    UserLoginViewModel selectedUser;
    string passwordHint;
    string password;

    public LoginUsersManagerViewModel() : base()
    {
        LoadUsers();
    }

    public static string Title => VersionUtility.ProductVersionComplete();
    public List<UserLoginViewModel> UserList1 { get; set; }

    public UserLoginViewModel SelectedUser
    {
        get => selectedUser;
        set
        {
            // The user is stored before the hint is computed; a user with no hint shows the
            // empty-hint resource text.
            ChangeProperty(ref selectedUser, value);
            if (string.IsNullOrEmpty(value.PasswordHint))
            {
                PasswordHint = AppResources.EmptyPasswordHint;
            }
            else
            {
                PasswordHint = AppResources.PasswordHintIs + "\n\r" + value.PasswordHint;
            }
        }
    }

    public string PasswordHint
    {
        get => passwordHint;
        set => ChangeProperty(ref passwordHint, value);
    }

    public string Password
    {
        get => password;
        set => ChangeProperty(ref password, value);
    }

    public List<SyviVia.AdditionalModels.User> UserList { get; set; }

    /// <summary>
    /// Indicates if the user used the service password
    /// to get into the software
    /// </summary>
    public bool RecoveryPasswordUsed { get; set; }

    private void LoadUsers()
    {
        using (var userUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IUserUnitOfWork>())
        {
            // Ordering by IsSuperUser puts false before true, so a non-super user becomes the
            // default selection whenever one exists.
            UserList = userUnitOfWork.GetAllUsers().OrderBy(u => u.IsSuperUser == true).ToList();
            UserList ??= [];
            UserList1 ??= [];

            foreach (var user in UserList)
            {
                UserLoginViewModel userlogin = new()
                {
                    Username = user.Username,
                    Id = user.Id,
                    UserRoleText = EnumsLists.UserTypeList.Where(e => e.EnumElement == user.UserType).FirstOrDefault().LocalizedDescription,
                    Password = user.Password,
                    PasswordHint = user.PasswordHint,
                    IsSuperUser = user.IsSuperUser,
                    CreationDate = user.CreationDate
                };
                UserList1.Add(userlogin);
            }
            // An empty user list makes this index access throw.
            SelectedUser = UserList1[0];
        }
    }

    /// <summary>
    /// Command for enter in the software for the logged  user
    /// </summary>
    public RelayCommand EntryCommand => new(new Action<object>(EntryInTheSoftware));

    private void EntryInTheSoftware(object obj)
    {
        if (SelectedUser == null)
        {
            return;
        }

        if (CorrectPassword(SelectedUser))
        {
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.LoginSuccess);
            OnClose?.Invoke(true);
        }
        else
        {
            OnPasswordError?.Invoke();
        }

    }

    private bool CorrectPassword(UserLoginViewModel userVM)
    {
        using (var useUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IUserUnitOfWork>())
        {
            // A null password is replaced by an empty string and stored that way, so the recovery
            // check below also gets a non-null value; a null Result counts as a failed check.
            if (useUnitOfWork.CheckUserPassword(userVM.Id, password ?? (password = ""))?.Result == SyviVia.Enums.UserLoginResult.Ok)
            {
                // Both success paths set the shared user id before returning true.
                UserHelper.SelectedUserID = userVM.Id;
                return true;
            }
            else
            {
                var user = useUnitOfWork.GetUserById(userVM.Id);
                if (ProgramActivationService.Instance.CheckRecoveryPassword(user, password))
                {
                    UserHelper.SelectedUserID = user.Id;
                    // Set only on the recovery path, and never reset on this instance.
                    RecoveryPasswordUsed = true;
                    return true;
                }
            }
            return false;
        }
    }
}
