/*
 * Settings sections; UNKNOWN is first, so it is the default value.
 */
namespace DrataRa.Enums
{
    public enum SettingsMenuItem
    {
        UNKNOWN,
        GENERAL,
        PRINT,
        INTERPRETATION,
        TEST,
        PRIVACY,
        STANDARD_VALUES,
        USERS,
        INTERFACE,
        IMPORTDB,
        CLOUD_SERVICES,
        DATABASE,
        INTEROPERABILITY
    }
}
