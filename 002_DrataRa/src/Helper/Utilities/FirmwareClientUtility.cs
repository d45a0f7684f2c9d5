/*
 * Turns a firmware file name into a FirmwareResponse by splitting it into underscore-separated
 * fields before the first '@'.
 */
using System.Linq;
using IxvaNia.V1;

namespace DrataRa.Helper.Utilities
{
    public static class FirmwareClientUtility
    {
        public static FirmwareResponse GetFirmwareResponse(string fileName)
        {
            var version = fileName;
            var device = "";
            var brand = " ";
            var versionSoftware = " ";
            var localization = new[] { "" };
            try
            {
                // Trace: "spiro_ver12_en-it_A_B@x" gives localization [en, it], brand A, software
                // B, version "1.2" and device "Spiro".
                var parts = fileName.Split('@');
                var data = parts[0].Split('_');
                localization = data[data.Length - 3].Split('-');
                brand = data[data.Length - 2];
                versionSoftware = data[data.Length - 1];
                // Exactly one field must start with "ver", or Single throws. The last character of
                // the version is split off by a dot, so "12" becomes "1.2".
                version = data.Single(s => s.StartsWith("ver")).Remove(0, 3);
                version = version.Insert(version.Length - 1, ".");
                device = parts[0][..(parts[0].IndexOf("ver") - 1)];
                device = device[0].ToString().ToUpper() + device.Substring(1);
                device = device.Replace("_", " ");
            }
            catch
            {
                // ignore ignored
            }

            // Brand and VersionSoftware take only the first character of their field.
            return new FirmwareResponse
            {
                FileName = fileName, Version = version, DeviceName = device, Brand = brand[0],
                VersionSoftware = versionSoftware[0], Localization = localization.ToList()
            };
        }
    }
}
