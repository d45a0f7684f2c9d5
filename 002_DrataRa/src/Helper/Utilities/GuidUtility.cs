/*
 * Returns a GUID string kept in a setting. The first call creates one and stores it, and later
 * calls read it back.
 */
using System;
using SyviVia.Enums;
using DrataRa.Helpers.Services;

namespace DrataRa.Helper.Utilities;

internal static class GuidUtility
{
    internal static string GetGUID(SettingKey settingKey)
    {
        var guid = SettingService.GetString(settingKey);
        if (string.IsNullOrEmpty(guid))
        {
            guid = Guid.NewGuid().ToString();
            // The update is started but not awaited, so the new GUID is returned while it is still
            // being stored.
            SettingService.UpdateSettingAsync(settingKey, false, guid);
        }

        return guid;
    }
}
