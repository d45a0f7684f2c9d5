using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using SeltaVel;

namespace DrataRa.Helper.Utilities;

internal static class DatabaseExternalUtility
{
    internal enum Command
    {
        Restore_Database
    }

    internal static void StartExternalDbUtility(Command command,
        params string[] args)
    {
        List<string> argumentsToPass = new() { ((int)command).ToString() };
        argumentsToPass.AddRange(args);

        var location = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            AppDomain.CurrentDomain.FriendlyName + ".exe");
        argumentsToPass.Add(location);

        // This is needed in case the dbUtility is called manually and not from this method
        for (int i = 0; i < argumentsToPass.Count; i++)
        {
            argumentsToPass[i] = "+" + argumentsToPass[i];
        }

        var cmdCalling = "ValneviaSqliteDataBaseUtility.exe";
        argumentsToPass.ForEach(i => cmdCalling += " " + i);

        ValneviaLogger.WriteDebugLog("--- RESTORE DB PROCEDURE ARGUMENTS ---");
        ValneviaLogger.WriteDebugLog($"Calling: {cmdCalling}");
        ValneviaLogger.WriteDebugLog($"Type of calling: {argumentsToPass[0]}");
        ValneviaLogger.WriteDebugLog($"File to use for restore: {argumentsToPass[1]}");
        ValneviaLogger.WriteDebugLog($"Db file in use: {argumentsToPass[2]}");
        ValneviaLogger.WriteDebugLog($"Valnevia Spiro.exe path: {argumentsToPass[3]}");
        ValneviaLogger.WriteDebugLog("--- RESTORE DB PROCEDURE ... ---");

#if DEBUG
        try
        {
            System.Windows.Clipboard.SetText(cmdCalling);
        }
        catch (System.Runtime.InteropServices.ExternalException)
        {
        }
#endif

        var program = string.Empty;
        ValneviaLogger.WriteDebugLog($"OS >= Win8 :{Environment.OSVersion}");
        if (OperatingSystem.IsWindowsVersionAtLeast(6, 2))
        {
            program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DbUtility",
                "ValneviaSqliteDatabaseUtility.exe");
        }
        else
        {
            program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ValneviaSqliteDatabaseUtility.exe");
        }

        ValneviaLogger.StopTasksAndWritePendingLogs();
        Process.Start(program, string.Join(" ", argumentsToPass));
    }
}
