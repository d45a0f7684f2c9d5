using SeltaVel;
using Xunit;

namespace DrataRa.Tests;

public class SeltaVelTests
{
    [Fact]
    public void ErrorAndDebugLinesAreWrittenToTheirLogFolders()
    {
        var errorFolder = Directory.CreateTempSubdirectory("errorlog").FullName;
        var debugFolder = Directory.CreateTempSubdirectory("debuglog").FullName;
        ValneviaLogger.ErrorLogFilePath = errorFolder;
        ValneviaLogger.DebugLogFilePath = debugFolder;

        ValneviaLogger.WriteErrorLog(new InvalidOperationException("turbine not found"));
        ValneviaLogger.WriteDebugLog("device connected");
        ValneviaLogger.StopTasksAndWritePendingLogs();

        string ReadAll(string folder)
        {
            var deadline = DateTime.Now.AddSeconds(10);
            string text = "";
            while (DateTime.Now < deadline)
            {
                text = string.Concat(Directory.GetFiles(folder, "*.mirlog").Select(File.ReadAllText));
                if (text.Length > 0) break;
                Thread.Sleep(50);
            }
            return text;
        }

        Assert.Contains("turbine not found", ReadAll(errorFolder));
        Assert.Contains("device connected", ReadAll(debugFolder));
        Assert.DoesNotContain("device connected", ReadAll(errorFolder));
    }

    [Fact]
    public void WritingAnErrorWithoutALogPathIsRefused()
    {
        var saved = ValneviaLogger.ErrorLogFilePath;
        ValneviaLogger.ErrorLogFilePath = null;
        try
        {
            Assert.Throws<ArgumentException>(() => ValneviaLogger.WriteErrorLog("lost"));
        }
        finally
        {
            ValneviaLogger.ErrorLogFilePath = saved;
        }
    }

    [Fact]
    public void ErrorLoggedOnANewInstallReachesItsFile()
    {
        // the program's error-log folder on a new install: nothing has made it yet
        string folder = Path.Combine(Path.GetTempPath(), $"newinstall-{Guid.NewGuid():N}", "Logs", "Error");
        ValneviaLogger.ErrorLogFilePath = folder;

        ValneviaLogger.WriteErrorLog("first error");

        var deadline = DateTime.Now.AddSeconds(10);
        while (DateTime.Now < deadline && !(Directory.Exists(folder) && Directory.GetFiles(folder, "*.mirlog").Any(f => File.ReadAllText(f).Contains("first error"))))
            Thread.Sleep(50);
        Assert.Contains("first error", string.Concat(Directory.GetFiles(folder, "*.mirlog").Select(File.ReadAllText)));
    }
}
