/*
 * Starts an external ProductionTool.exe, if it sits beside the running assembly, and passes it a
 * device's calibration verification data as a single-line JSON command-line argument. The launch
 * is fire-and-forget: the process is not waited on, and any exception is swallowed.
 */
using BradeRio;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace DrataRa.Helper.Utilities
{
    internal static class ProductionToolUtility
    {
        internal static void LaunchIfExists(Calibration calibration)
        {
            try
            {
                // Define the path to the executable
                var exeFolderPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!, "ProductionTool.exe");

                // Check if the .exe exists
                if (!File.Exists(exeFolderPath))
                {
                    return;
                }

                // Serialize the calibration data to a JSON string
                var category = "verification_check";
                // A calibration without a device sends empty strings for serialNumber and pid
                // instead of leaving them out.
                var serialNumber = calibration.Device?.SerialNumber ?? string.Empty;
                var pid = calibration.Device?.Pid.ToString() ?? string.Empty;

                var testCalibration = new
                {
                    Pef_Ls = new { Slow = calibration.SlowPef_Ls, Medium = calibration.MediumPef_Ls, Fast = calibration.FastPef_Ls },
                    Pif_Ls = new { Slow = calibration.SlowPif_Ls, Medium = calibration.MediumPif_Ls, Fast = calibration.FastPif_Ls }
                };

                // Property names come from the anonymous members, giving
                // {"category":"verification_check","serialNumber":"…","pid":"…","testCalibration":{"Pef_Ls":{"Slow":…,"Medium":…,"Fast":…},"Pif_Ls":{…}}};
                // Formatting.None keeps it on one line for the argument.
                var serializedContext = JsonConvert.SerializeObject(new { category, serialNumber, pid, testCalibration }, Newtonsoft.Json.Formatting.None);

                // Create the ProcessStartInfo
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = exeFolderPath,
                    Arguments = QuoteArgument($"/json={serializedContext}"), // Pass the JSON string
                    CreateNoWindow = true,
                    UseShellExecute = false
                };

                // Start the process
                Process.Start(startInfo)?.Dispose();
            }
            catch (Exception)
            {
            }
        }

        private static string QuoteArgument(string arg)
        {
            var sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (var c in arg)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                sb.Append(c);
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
    }
}
