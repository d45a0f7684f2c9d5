using SyviVia.AdditionalModels;
using SyviVia.Enums;
using SyviVia.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SyviVia.Interfaces.UnitOfWork;
public interface IUserUnitOfWork : IUnitOfWork
{
    User GetUserById(int userId);

    List<User> GetAllUsers();

    /// <summary>
    /// Saves a new user into the database.
    /// </summary>
    /// <param name="user">The model containing the new User.</param>
    SaveActionResult SaveNewUser(User user);

    /// <summary>
    /// Updates the given User settings.
    /// </summary>
    /// <param name="userId">The User id we are updating</param>
    /// <param name="settings">New settings to overwrite in database for the User.</param>
    int UpdateUser(int userId, IEnumerable<UserSetting> settings);

    int UpdateUser(User user);

    /// <summary>
    /// Reset the User settings to default.
    /// </summary>
    /// <param name="userId">The User id we are updating.</param>
    /// <param name="settingKey">The setting we want to reset to default value.</param>
    void ResetToDefault(int userId, SettingKey settingKey);

    Task<UserLoginResult> CheckUserPassword(int userId, string password);

    Task<SaveActionResult> ChangeUserPassword(int userId, string password, string passwordHint, bool setShouldChangePasswordToFalse);

    Task<User> GetSuperUser();

    Task<User> GetNonSuperUserAsNoTracked();

    User GetVALNEVIAAdmin();

    Task UpdateChildrenUserToNewCreator(int oldCreatorId, int newCreatorId);
}
