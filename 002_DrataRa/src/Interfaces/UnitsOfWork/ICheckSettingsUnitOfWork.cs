using SyviVia.Enums;

namespace DrataRa.Interfaces.UnitsOfWork;

internal interface ICheckSettingsUnitOfWork : IBaseDesertUnitOfWork
{
    /// <summary>
    ///     It is used to check if there is a database entry
    /// </summary>
    bool IsSettingIsSavedInDb(SettingKey settingKey, int userId = 0);

    /// <summary>
    ///     Get a setting from db formatted as a string
    ///     If there is no setting on db, it is retreived from the ConfigurationFile
    /// </summary>
    string GetStringSetting(SettingKey settingKey);

    /// <summary>
    ///     Shortcut to the method <see cref="GetStringSetting"/>> to retreive
    ///     the artiq question language setting
    /// </summary>
    string GetArtiQLanguageStringSetting();
}
