/*
 * Carries the login user view model that was selected, for whoever handles the selection.
 */
using DrataRa.ViewModels.Login;

namespace DrataRa.Services
{
    public class LoginUserSelectedArgs
    {
        public LoginUserSelectedArgs(UserLoginViewModel selectedUser)
        {
            this.SelectedUser = selectedUser;
        }

        public UserLoginViewModel SelectedUser { get; set; }
    }
}
