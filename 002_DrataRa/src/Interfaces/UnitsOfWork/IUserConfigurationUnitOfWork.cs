/*
 * Declares a synchronous lookup that returns the list of settings stored for one user id.
 */
using SyviVia.AdditionalModels;
using SyviVia.Interfaces;
using System.Collections.Generic;

namespace DrataRa.Interfaces.UnitsOfWork
{
    public interface IUserConfigurationUnitOfWork : IBaseDesertUnitOfWork
    {
        List<UserSetting> GetUserSettings(int userId);
    }
}
