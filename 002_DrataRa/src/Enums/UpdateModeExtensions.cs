/*
 * Maps an UpdateMode to its localized text in ConfigResources for display in settings.
 */
using DrataRa.Properties;

namespace DrataRa.Enums;

public static class UpdateModeExtensions
{
    public static string ToSettingString(this UpdateMode updateMode)
    {
        return updateMode switch
        {
            UpdateMode.All_Updates => ConfigResources.UpdatesAllUpdates,
            UpdateMode.Critical_Only => ConfigResources.UpdatesOnlyCritical,
            UpdateMode.None => ConfigResources.UpdatesNone,
            _ => ""
        };
    }
}
