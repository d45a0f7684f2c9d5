namespace DrataRa.ViewModels.Settings
{
    /// <summary>Data context of the settings screen, whose menu and pages its view builds.</summary>
    internal class SettingsViewModel : DesertViewModel
    {
    }
}
