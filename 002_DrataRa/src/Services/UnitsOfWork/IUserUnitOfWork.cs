/*
 * Declares user storage: lookup by id, listing, creating and updating users, resetting one setting
 * key to its default, and checking or changing passwords. The lookups for the super user, the
 * other users and the admin may return null, and some return untracked entities.
 */
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using SyviVia.Interfaces;
using SyviVia.Model;
using System.Collections.Generic;
using System.Threading.Tasks;
using DrataRa.Interfaces.UnitsOfWork;

namespace DrataRa.Services.UnitsOfWork
{
    public interface IUserUnitOfWork : IBaseDesertUnitOfWork
    {
        User GetUserById(int userId);
        List<User> GetAllUsers();
        SaveActionResult SaveNewUser(User user);
        /// <summary>
        /// Overloaded: one form updates a user's settings by id and the other a whole user; both
        /// return an int.
        /// </summary>
        int UpdateUser(int userId, IEnumerable<UserSetting> settings);
        int UpdateUser(User user);
        void ResetToDefault(int userId, SettingKey settingKey);
        Task<UserLoginResult> CheckUserPassword(int userId, string password);
        Task<SaveActionResult> ChangeUserPassword(int userId, string password, string passwordHint, bool setShouldChangePasswordToFalse);
        Task<User?> GetSuperUser();
        Task<User?> GetNonSuperUserAsNoTracked();
        Task<List<User>?> GetUsersAsNoTracked();
        User? GetVALNEVIAAdmin();
        Task UpdateChildrenUserToNewCreator(int oldCreatorId, int newCreatorId);
    }
}
