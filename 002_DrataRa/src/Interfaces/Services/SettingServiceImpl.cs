/*
 * Gives instance access to the static SettingService through ISettingService. Each method passes
 * its arguments straight through and returns the static call's result or Task unchanged.
 */
using System.Threading.Tasks;
using SyviVia.Enums;
using DrataRa.Helpers.Services;

namespace DrataRa.Interfaces.Services
{
    public class SettingServiceImpl : ISettingService
    {
        public string GetString(SettingKey settingKey, bool forceGetDefault = false)
        {
            return SettingService.GetString(settingKey, forceGetDefault);
        }

        /// <summary>
        /// The params array goes on as a single array, so the static method gets the same elements
        /// in the same order.
        /// </summary>
        public void UpdateSetting<T>(SettingKey settingKey, bool writeLog, params T[] elements)
        {
            SettingService.UpdateSetting(settingKey, writeLog, elements);
        }

        public Task UpdateSettingAsyncTask<T>(SettingKey settingKey, bool writeLog, params T[] elements)
        {
            return SettingService.UpdateSettingAsyncTask(settingKey, writeLog, elements);
        }

        public Task ResetSettingToDefaultAsyncTask(SettingKey settingKey)
        {
            return SettingService.ResetSettingToDefaultAsyncTask(settingKey);
        }
    }
}
