/*
 * Dumps a MySQL database to a caller-chosen file by running the bundled mysqldump executable with
 * connection values from a startup configuration. SetConnection must be called first, and without
 * it no dump is attempted and an error message is shown. The dump runs as a hidden child process
 * whose exit code decides the outcome. Results reach the user only as message boxes, and
 * DumpAndEncryptDatabase returns no status.
 */
using System.Diagnostics;
using System.IO;
using DrataRa.Interfaces.Services.Net;
using DrataRa.Models.Startup;
using DrataRa.Properties;
using DrataRa.Views;

namespace DrataRa.Services.ValneviaSpiroNet;

public class MySqlManagementService : IMySqlManagementService
{
    /// <summary>
    /// Null until SetConnection is called, and DumpAndEncryptDatabase checks it before anything
    /// else.
    /// </summary>
    private StartupConfiguration _connectionSettings;

    private const string DumpUtilityPath = @"Content\MySqlUtility\mysqldump.exe";

    public async Task DumpAndEncryptDatabase(string selectedFilePath)
    {
        if (_connectionSettings == null)
        {
            ShowError(AppResources4.ValneviaSpiroNetMissingConnectionSettings);
            return;
        }

        try
        {
            // Success needs both a zero exit code and the output file existing afterwards, and if
            // either fails the dump-failed message is shown.
            if (await ExecuteCommand(DumpUtilityPath, GetDumpArguments(selectedFilePath)) && File.Exists(selectedFilePath))
            {
                ShowSuccess(AppResources4.ValneviaSpiroNetDumpSuccess);
                return;
            }
            ShowError(AppResources4.ValneviaSpiroNetDumpFailed);
        }
        catch (Exception)
        {
           ShowError(AppResources4.ValneviaSpiroNetDumpFailed);
        }
    }

    public void SetConnection(StartupConfiguration configuration)  =>  _connectionSettings = configuration;

    /// <summary>
    /// The final entry, with no flag, is the positional argument mysqldump takes as the database to
    /// dump.
    /// </summary>
    private IEnumerable<string> GetDumpArguments(string dumpFilePath) => new[]
    {
        $"--host={_connectionSettings?.Host}",
        $"--port={_connectionSettings?.Port}",
        $"--user={_connectionSettings?.UserName}",
        $"--password={_connectionSettings?.Password}",
        $"--result-file={dumpFilePath}",
        $"{_connectionSettings?.DataBaseName}"
    };

    private async Task<bool> ExecuteCommand(string fileName, IEnumerable<string> arguments)
    {
        try
        {
            var processInfo = new ProcessStartInfo
            {
                FileName = fileName,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            foreach (var argument in arguments)
            {
                // Each entry is added to ArgumentList on its own and escaped separately, so spaces
                // in the path or password need no manual quoting.
                processInfo.ArgumentList.Add(argument);
            }

            using (Process process = new Process())
            {
                process.StartInfo = processInfo;
                process.Start();

                // Standard output is read to its end before standard error is read, and only then
                // is the exit awaited.
                string output = await process.StandardOutput.ReadToEndAsync();
                string error = await process.StandardError.ReadToEndAsync();

                await process.WaitForExitAsync();

                // Only the exit code decides success, and the captured output goes to the console
                // on success while the error text goes there on failure.
                if (process.ExitCode == 0)
                {
                    Console.WriteLine(output);
                    return true;
                }

                Console.WriteLine("Error executing command: " + error);
                return false;
            }
        }
        catch (Exception ex)
        {
            // Any failure to start or run the process, such as a missing executable, becomes false
            // instead of an exception.
            Console.WriteLine("Execution failed: " + ex.Message);
            return false;
        }
    }


    private void ShowSuccess(string message) => ValneviaMessageBox.Instance.ShowInfoMessage(message);
    

    /// <summary>
    /// Errors use an auto-closing message box, while success uses a plain info box.
    /// </summary>
    private void ShowError(string message) => ValneviaMessageBox.Instance.ShowAutoClosingErrorMessage(message);
    
}
