/*
 * Reads settings as strings, optionally forcing the default, and updates them, sync or async.
 */
using System.Threading.Tasks;
using SyviVia.Enums;

namespace DrataRa.Interfaces.Services;

public interface ISettingService
{
    string GetString(SettingKey settingKey, bool forceGetDefault = false);

    /// <summary>
    /// Elements are passed as a params array; writeLog chooses whether the change is logged.
    /// </summary>
    void UpdateSetting<T>(SettingKey settingKey, bool writeLog, params T[] elements);

    Task UpdateSettingAsyncTask<T>(SettingKey settingKey, bool writeLog, params T[] elements);

    Task ResetSettingToDefaultAsyncTask(SettingKey settingKey);
}
