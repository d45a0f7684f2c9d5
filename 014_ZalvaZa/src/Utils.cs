/*
 * Gathers shared helpers: a log entry point that OleDbManager calls from its catch blocks, the
 * running assembly's directory, and nested exception types for database import failures, each with
 * a parameterless and a message constructor.
 */
using System;
using System.IO;

namespace ZalvaZa
{
    public class Utils
    {
        static public void writeLog(string message)
        {
            // Any exception is swallowed, so logging from a catch block cannot throw again.
            try
            {           
                // The log path sits in a MIR folder under common application data, joined with a
                // Windows backslash.
                var file = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\MIR\ZalvaZa.log";


            }
            catch
            {
            }
        }

        static internal string AssemblyDirectory
        {
            get
            {
                UriBuilder uri = new UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
            }
        }


        public class DatabaseNotFoundException : Exception
        {
            public DatabaseNotFoundException() : base() { }
            public DatabaseNotFoundException(string message) : base(message) { }
        }

        public class DatabaseNotSupportedException : Exception
        {
            public DatabaseNotSupportedException() : base() { }
            public DatabaseNotSupportedException(string message) : base(message) { }
        }

        public class ConnectionFailException : Exception
        {
            public ConnectionFailException() : base() { }
            public ConnectionFailException(string message) : base(message) { }
        }

        public class DatabaseImportException : Exception
        {
            public DatabaseImportException() : base() { }
            public DatabaseImportException(string message) : base(message) { }
        }

        public class DatabaseNullOrCorruptedException : Exception
        {
            public DatabaseNullOrCorruptedException() : base() { }
            public DatabaseNullOrCorruptedException(string message) : base(message) { }
        }
    }
}
