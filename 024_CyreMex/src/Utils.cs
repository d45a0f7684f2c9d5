namespace CyreMex
{
    internal static class Utils
    {
        /// <summary>
        /// Appends the message to ValneviaComm.log beside the assembly, when that log file exists.
        /// </summary>
        internal static void writeLog(string message)
        {
            string filePath = Path.Combine(AppContext.BaseDirectory, "ValneviaComm.log");
            if (File.Exists(filePath))
                File.AppendAllText(filePath, DateTime.Now + " " + message + Environment.NewLine);
        }
    }
}
