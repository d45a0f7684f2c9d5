using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace SeltaVel
{
    public static class ValneviaLogger
    {
        // Static variables
        private const long maxFileLength = 1024 * 1024; // 1 MB
        private const string _logExtension = ".mirlog";
        private const string dateTimeFormat = "yyyy-MM-dd HH:mm:ss:fff";

        private static readonly BlockingCollection<string[]> errorLogCollection = new();
        private static readonly BlockingCollection<string[]> debugLogCollection = new();

        private static bool errorLogTaskInProgress = false;
        private static bool debugLogTaskInProgress = false;

        // Exposed variables
        public static string ErrorLogFilePath { get; set; }
        public static string BackupFilePath { get; set; }
        public static string DebugLogFilePath { get; set; }

        // Methods
        public static void WriteErrorLog(Exception exception)
        {
            StringBuilder stringBuilder = new StringBuilder();

            if (exception.Message != null) stringBuilder.Append(exception.Message);

            if (exception.StackTrace != null)
                stringBuilder.Append(" - StackTrace: " + exception.StackTrace);

            WriteErrorLog(stringBuilder.ToString());
        }
        public static void WriteErrorLog(string logMessage)
        {
            if (ErrorLogFilePath == null)
            {
                throw new ArgumentException("You must set the ValneviaLogger.LogFilePath string first.");
            }

            CheckErrorLogTask();
            errorLogCollection.Add(GenerateLogArray(logMessage));
        }

        public static void StopTasksAndWritePendingLogs()
        {
            // Stop tasks from needlessly generating new logs
            errorLogTaskInProgress = false;
            debugLogTaskInProgress = false;

            if (!string.IsNullOrEmpty(ErrorLogFilePath))
            {
                foreach (var stringArray in errorLogCollection)
                {
                    // Never use Async methods for the following because "This is a fire-and-forget async Task. 
                    // This might also lead to issues when the console application closes," 
                    // because "That means that the program file will be closed while the file writing is still running."
                    WriteLog(stringArray[1], ErrorLogFilePath, stringArray[0], null);
                }
            }

            if (!string.IsNullOrEmpty(DebugLogFilePath))
            {
                foreach (var stringArray in debugLogCollection)
                {
                    WriteLog(stringArray[1], DebugLogFilePath, stringArray[0], null);
                }
            }
        }

        private static void WriteLog(string logMessage, string logFolderPath, string logDate, BlockingCollection<string[]> logCollection)
        {
            logDate ??= DateTime.Now.ToString(dateTimeFormat);
            
            // Sorting helps the search engine so it doesn't have to go through all files
            Directory.CreateDirectory(logFolderPath); // none on a new install
            var filePaths = Directory.GetFiles(logFolderPath);
            Array.Sort(filePaths, StringComparer.InvariantCulture);
            var lastLogFile = filePaths.Where(p => p.EndsWith(_logExtension)).LastOrDefault();

            if (lastLogFile == null || new FileInfo(lastLogFile).Length > maxFileLength)
            {
                lastLogFile = Path.Combine(logFolderPath, DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + _logExtension);
            }

            try
            {
                using (StreamWriter sw = File.AppendText(lastLogFile))
                {
                    string logLine = $"{logDate} - {logMessage}";
                    sw.WriteLine(logLine);
                    sw.Flush();
                }
            }
            catch (IOException)
            {
                // Won't normally enter here because they are doing a lot of writing operations
                // so they are always available, but just in case
                logCollection?.Add(new[] { logDate, logMessage });
            }
        }



        private static async Task WriteLogAsync(string logMessage, string logFolderPath, string logDate, BlockingCollection<string[]> logCollection)
        {
            logDate ??= DateTime.Now.ToString(dateTimeFormat);

            // Sorting helps the search engine so it doesn't have to go through all files
            Directory.CreateDirectory(logFolderPath); // none on a new install
            var filePaths = Directory.GetFiles(logFolderPath);
            Array.Sort(filePaths, StringComparer.InvariantCulture);
            var lastLogFile = filePaths.Where(p => p.EndsWith(_logExtension)).LastOrDefault();

            if (lastLogFile == null || new FileInfo(lastLogFile).Length > maxFileLength)
            {
                lastLogFile = Path.Combine(logFolderPath, DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + _logExtension);
            }

            try
            {
                using (StreamWriter sw = File.AppendText(lastLogFile))
                {
                    string logLine = $"{logDate} - {logMessage}";
                    await sw.WriteLineAsync(logLine);
                    await sw.FlushAsync();
                }
            }
            catch (IOException)
            {
                // Won't normally enter here because they are doing a lot of writing operations
                // so they are always available, but just in case
                logCollection?.Add(new[] { logDate, logMessage });
            }
        }


        public static void WriteDebugLog(string logMessage) 
        {
            if (string.IsNullOrEmpty(DebugLogFilePath))
            {
                return;
            }
            
            CheckDebugLogTask();
            debugLogCollection.Add(GenerateLogArray(logMessage));
        }
        public static void WriteDebugLogWithTimeDifference(string logMessage, DateTime lastLog)
        {
            if (string.IsNullOrEmpty(DebugLogFilePath))
            {
                return;
            }
            
            logMessage = logMessage + ": " + (DateTime.Now - lastLog).TotalMilliseconds.ToString() + " ms";

            CheckDebugLogTask();
            debugLogCollection.Add(GenerateLogArray(logMessage));
        }

        private static void CheckErrorLogTask()
        {
            // If logger has not been run yet
            if (!errorLogTaskInProgress)
            {
                errorLogTaskInProgress = true;

                _ = Task.Run(async () =>
                {
                    while (errorLogTaskInProgress)
                    {
                        int pending = errorLogCollection.Count;
                        while (pending-- > 0 && errorLogCollection.TryTake(out var logArray))
                        {
                            try
                            {
                                await WriteLogAsync(logArray[1], ErrorLogFilePath, logArray[0], errorLogCollection);
                            }
                            catch
                            {
                                // Keep the error writer running if the log folder can't be read
                            }
                        }

                        await Task.Delay(500);
                    }
                });
            }
        }
        private static void CheckDebugLogTask()
        {
            // If logger has not been run yet
            if (!debugLogTaskInProgress)
            {
                debugLogTaskInProgress = true;

                _ = Task.Run(async () =>
                {
                    while (debugLogTaskInProgress)
                    {
                        int pending = debugLogCollection.Count;
                        while (pending-- > 0 && debugLogCollection.TryTake(out var logArray))
                        {
                            try
                            {
                                await WriteLogAsync(logArray[1], DebugLogFilePath, logArray[0], debugLogCollection);
                                DeleteOldDebugFiles();
                            }
                            catch
                            {
                                // Keep the debug writer running
                            }

                        }
                        await Task.Delay(500);
                    }
                });
            }
        }

        private static string[] GenerateLogArray(string logMessage)
        {
            string logDate = DateTime.Now.ToString(dateTimeFormat);

            return new[] { logDate, logMessage };
        }

        private static void DeleteOldDebugFiles()
        {
            try
            {
                var directoryInfo = new DirectoryInfo(DebugLogFilePath);

                FileInfo[] files = directoryInfo.GetFiles();

                // If empty or not bigger than max size return
                if(files.Count() == 0 || files.Sum(f => f.Length) <= maxFileLength*10)
                {
                    return;
                }

                else File.Delete(files.OrderBy(f => f.CreationTime).First().FullName);
            }
            catch
            {
                ValneviaLogger.WriteErrorLog(new Exception("Couldn't delete old debug file"));
            }

            
        }
    }
}
