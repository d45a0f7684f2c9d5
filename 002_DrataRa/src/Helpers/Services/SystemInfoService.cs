// The PC the program runs on, as the licence activation and feedback requests report it.
using System.Management;
using System.Runtime.InteropServices;

namespace DrataRa.Helpers.Services
{
    /// <summary>
    /// Init-only properties, filled once by GetSystemInfo.
    /// </summary>
    internal class SystemInfo
    {
        public string PCName { get; init; }
        public string OperatingSystem { get; init; }
        public string SystemModel { get; init; }
    }

    internal class SystemInfoService
    {
        public SystemInfo GetSystemInfo() => new()
        {
            PCName = Environment.MachineName,
            OperatingSystem = RuntimeInformation.OSDescription,
            SystemModel = GetSystemModel()
        };

        /// <summary>
        /// Returns "Manufacturer Model" from the first Win32_ComputerSystem row via WMI, or an
        /// empty string off Windows, on a ManagementException, or when the query returns no rows.
        /// </summary>
        private static string GetSystemModel()
        {
            // System.Management works only on Windows, so the query is skipped elsewhere.
            if (!OperatingSystem.IsWindows())
            {
                return string.Empty;
            }
            try
            {
                // The using declaration disposes the searcher even when the loop returns early.
                using var searcher = new ManagementObjectSearcher("SELECT Manufacturer, Model FROM Win32_ComputerSystem");
                foreach (var system in searcher.Get())
                {
                    // Null values interpolate as empty, and Trim drops the leftover space: a null
                    // manufacturer with model "X1" gives "X1".
                    return $"{system["Manufacturer"]} {system["Model"]}".Trim();
                }
            }
            catch (ManagementException)
            {
            }
            return string.Empty;
        }
    }
}
