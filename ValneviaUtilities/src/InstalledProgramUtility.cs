// Looks for installed programs in the uninstall entries of the Windows registry. Elsewhere nothing is installed.
using Microsoft.Win32;

namespace ValneviaUtilities;

public static class InstalledProgramUtility
{
    private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
    private const string UninstallKey32 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

    /// <summary>True when a program whose display name starts with programName is installed.</summary>
    public static bool IsInstalled(string programName)
        => GetInstalledPrograms().Any(p => p.DisplayName.StartsWith(programName, StringComparison.OrdinalIgnoreCase));

    /// <summary>True when a VALNEVIA Spiro whose version lies between minVersion and maxVersion (both included) is installed.</summary>
    public static bool IsValneviaSpiroVersionInstalled(string minVersion, string maxVersion)
    {
        var min = Version.Parse(minVersion);
        var max = Version.Parse(maxVersion);
        return GetInstalledPrograms().Any(p => IsValneviaSpiro(p.DisplayName)
                                               && Version.TryParse(p.DisplayVersion, out var version)
                                               && version >= min && version <= max);
    }

    /// <summary>True when the VALNEVIA device drivers are installed; driverName is the display name found, else null.</summary>
    public static bool AreValneviaDriversInstalled(out string driverName)
    {
        driverName = GetInstalledPrograms()
                     .Select(p => p.DisplayName)
                     .FirstOrDefault(n => n.Contains("VALNEVIA", StringComparison.OrdinalIgnoreCase)
                                          && n.Contains("Driver", StringComparison.OrdinalIgnoreCase));
        return driverName != null;
    }

    private static bool IsValneviaSpiro(string displayName)
        => displayName.Replace(" ", string.Empty).StartsWith("ValneviaSpiro", StringComparison.OrdinalIgnoreCase);

    private static List<(string DisplayName, string DisplayVersion)> GetInstalledPrograms()
    {
        var programs = new List<(string, string)>();
        if (!OperatingSystem.IsWindows())
            return programs;

        var view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
        foreach (var (hive, keyPath) in new[] { (RegistryHive.LocalMachine, UninstallKey), (RegistryHive.CurrentUser, UninstallKey), (RegistryHive.LocalMachine, UninstallKey32) })
        {
            using var baseKey = RegistryKey.OpenBaseKey(hive, view);
            using var key = baseKey.OpenSubKey(keyPath);
            if (key == null)
                continue;

            foreach (var subKeyName in key.GetSubKeyNames())
            {
                using var subKey = key.OpenSubKey(subKeyName);
                if (subKey?.GetValue("DisplayName") is string displayName)
                    programs.Add((displayName, subKey.GetValue("DisplayVersion")?.ToString()));
            }
        }
        return programs;
    }
}
