using SyviVia.Enums;
using DrataRa.Properties;

namespace DrataRa.Enums
{
    // Text of the patient double-click actions in the settings list: the resource "PatientDoubleClickAction_<name>", else the name.
    public static class DefaultActionExtension
    {
        public static string GetTranslation(PatientDoubleClickAction action)
            => AppResources.ResourceManager.GetString($"{nameof(PatientDoubleClickAction)}_{action}") ?? action.ToString().Replace('_', ' ');
    }
}
