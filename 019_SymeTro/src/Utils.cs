/*
 * Appends timestamped messages to a log file that sits in the directory of the running assembly.
 */
using BradeRio;

namespace SymeTro
{
    class Utils
    {
        internal static void writeLog(string message)
        {
            string folder = AssemblyDirectory;
            string filePath = folder + "\\ValneviaComm.log";
            // Nothing is written unless the log file already exists; this method never creates it.
            if (System.IO.File.Exists(filePath))
            {
                using (var sw = System.IO.File.AppendText(filePath))
                {
                    sw.WriteLine(System.DateTime.Now.ToString() + " " + message);
                }
            }
        }

        internal static string AssemblyDirectory
        {
            get
            {
                UriBuilder uri = new UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                // CodeBase is a file URI, so escaped characters such as %20 are decoded before the
                // directory part is taken.
                string path = Uri.UnescapeDataString(uri.Path);
                return System.IO.Path.GetDirectoryName(path);
            }
        }
    }
}
