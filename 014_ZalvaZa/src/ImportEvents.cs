using BradeRio;
using System;

namespace ZalvaZa
{
    /// <summary>
    /// Event sent in Import Wisnpiro DatabaseComplete method if the Import finish without any problems
    /// </summary>
    public class DatabaseImportCompleteInfo : EventArgs
    {
        /// <summary>
        /// The paramatized constructor
        /// </summary>
        /// <param name="importCompleteStatus">the ImportStatus</param>
        /// <param name="patientsImported">patintes imported</param>
        /// <param name="trialsImported">trials imported</param>
        /// <param name="packetImported">packets imported</param>
        /// <param name="exception">exception in case import has failed</param>
        public DatabaseImportCompleteInfo(
            ImportStatus importCompleteStatus,
            int patientsImported,
            int trialsImported,
            int packetImported,
            Exception exception
        )
        {
            ImportCompleteStatus = importCompleteStatus;
            NumOfPatients = patientsImported;
            NumOfTrials = trialsImported;
            PacketImported = packetImported;
            Exception = exception;
        }

        /// <summary>
        /// Property contening the ImportStatus
        /// </summary>
        public ImportStatus ImportCompleteStatus { get; }

        /// <summary>
        /// Property contening the patients imported
        /// </summary>
        public int NumOfPatients { get; }

        /// <summary>
        /// Property contening the trials imported
        /// </summary>
        public int NumOfTrials { get; }

        /// <summary>
        /// Property contening the packets imported
        /// </summary>
        public int PacketImported { get; }

        /// <summary>
        /// Property contening the exception, if propert is null Import has finished whitout exceptions
        /// </summary>
        public Exception Exception { get; }
    }

    /// <summary>
    /// Event handled in xml import, that return the import progress value
    /// </summary>
    public class DatabaseImportProgressArgs : EventArgs
    {
        /// <summary>
        /// The parameterized constructor
        /// </summary>
        /// <param name="value">a integer progress value </param>
        public DatabaseImportProgressArgs(int value)
        {
            Value = value;
        }

        /// <summary>
        /// Property contening the integer progress value 
        /// </summary>
        public int Value { get; }
    }

    /// <summary>
    /// Event sent in StartImport method in case of error during Import
    /// </summary>
    public class ErrorsArgs : EventArgs
    {
        /// <summary>
        /// The paramatized constructor
        /// </summary>
        /// <param name="exception">This param is for handled gives us the exception </param>
        public ErrorsArgs(Exception exception)
        {
            Exception = exception;
        }

        /// <summary>
        /// Property contening the exception for Error events
        /// </summary>
        public Exception Exception { get; }
    }

    /// <summary>
    /// Event sent in StartImport for every packet imported, the packet importer provider function don't
    /// return the value, in this method we import the packet and the send also
    /// </summary>
    public class DatabasePacket : EventArgs
    {
        /// <summary>
        /// The paramatized constructor
        /// </summary>
        /// <param name="archivePacket">archivePacket is the archive obj of the packets we are importing </param>
        /// <param name="startPacketId">this is the packets from where we import, can be 0 or every other number</param>
        /// <param name="packetId">this number increment every packet</param>
        /// <param name="firstPatientId">this is the id from the first patient imported in the packet</param>
        /// <param name="lastPatientId">this is the last patient id from the last patient imported in the packet</param>
        /// <param name="isFirstPacket">boolean parameter to checkt if it is this is the first packet of the dataset</param>
        /// <param name="isLastPacket">boolean parameter to checkt if it is this is the last packet of the dataset</param>
        public DatabasePacket(Archive archivePacket, int startPacketId, int packetId, int firstPatientId, int lastPatientId,
            bool isFirstPacket, bool isLastPacket, string winspiroDbTagName)
        {
            ArchivePacket = archivePacket;
            PacketId = packetId;
            FirstPatientId = firstPatientId;
            LastPatientId = lastPatientId;
            IsFirstPacket = isFirstPacket;
            IsLastPacket = isLastPacket;
            StartPacketId = startPacketId;
            WinspiroDbTagName = winspiroDbTagName;
        }


        /// <summary>
        /// Property contening the integer  packets id
        /// </summary>
        public int PacketId { get; }

        /// <summary>
        /// Property contening the integer start packet id
        /// </summary>
        public int StartPacketId { get; }

        /// <summary>
        /// Property contening the Archive object of the packets we are importing
        /// </summary>
        public Archive ArchivePacket { get; }

        /// <summary>
        /// Property contening the integer first patinet id
        /// </summary>
        public int FirstPatientId { get; }

        /// <summary>
        /// Property contening the integer last patinet id
        /// </summary>
        public int LastPatientId { get; }

        /// <summary>
        /// Property contening the boolean first packet's controll
        /// </summary>
        public bool IsFirstPacket { get; }

        /// <summary>
        /// Property contening the boolean last packet's controll
        /// </summary>
        public bool IsLastPacket { get; }

        /// <summary>
        /// Property contening the winspiro db legacy tag name 
        /// </summary>
        public string WinspiroDbTagName { get; }
    }

    /// <summary>
    /// This Event is sent in Import funciton methos after Sanity's controll.
    /// </summary>
    public class DatabaseImportStartInfo : EventArgs
    {
        /// <summary>
        /// The paramatized constructor
        /// </summary>
        /// <param name="dbName">Sufix of the winspiro lagacy db that show if the db is a public or private db</param>
        /// <param name="patientsToImport">Number of patients to import</param>
        /// <param name="trialsToImport">Number of trials to import</param>
        /// <param name="packetsToImport">Number of packets to import</param>
        /// <param name="packetSize">PacketSize for the current import</param>
        /// <param name="lastPacketSize">last Packet size</param>
        public DatabaseImportStartInfo(String dbName, int patientsToImport, int trialsToImport, int packetsToImport,
            int packetSize, int lastPacketSize)
        {
            DbName = dbName;
            PatientsToImport = patientsToImport;
            TrialsToImport = trialsToImport;
            PacketsToImport = packetsToImport;
            PacketSize = packetSize;
            LastPacketSize = lastPacketSize;
        }


        /// <summary>
        /// Property contening the integer patients to imports
        /// </summary>
        public int PatientsToImport { get; }

        /// <summary>
        /// Property contening the integer trials to import
        /// </summary>
        public int TrialsToImport { get; }

        /// <summary>
        /// Property contening the integer packets to import
        /// </summary>
        public int PacketsToImport { get; }

        /// <summary>
        /// Property contening the integer PacketSize for the current import
        /// </summary>
        public int PacketSize { get; }

        /// <summary>
        ///  Property contening  the integer lastPacketSize
        /// </summary>
        public int LastPacketSize { get; }

        /// <summary>
        /// Property contening  the string dbName
        /// </summary>
        public String DbName { get; }
    }

    /// <summary>
    /// This Event Return the Packet progress value
    /// </summary>
    public class DatabasePacketProgress : EventArgs
    {
        /// <summary>
        /// The paramatized constructor
        ///</summary> 
        /// <param name="value">integer value progress</param>
        public DatabasePacketProgress(int value)
        {
            Value = value;
        }

        /// <summary>
        /// Property contening  the integer value
        /// </summary>
        public int Value { get; }
    }

    /// <summary>
    /// Event sent in Sanity's controll to set the Database Password into Sanity's 
    /// object Param
    /// </summary>
    public class DatabaseGetPassword : EventArgs
    {
        /// <summary>
        /// The paramatized constructor
        /// <param name="password">String value Password for the Database</param>
        /// </summary>
        public DatabaseGetPassword(string password)
        {
            Password = password;
        }

        public string Password { get; }
    }

    /// <summary>
    /// Event sent in Sanity's controll to Informations data in Sanity's 
    /// object Param
    /// </summary>
    public class DatabaseGetInformations : EventArgs
    {
        /// <summary>
        /// The paramatized constructor
        /// </summary>
        /// <param name="databaseSize">string databaseSize</param>
        /// <param name="databaseVersion">string databaseVersion</param>
        /// <param name="databaseApplication">databaseApplication</param>
        /// <param name="databaseVersionCompatibility">int databaseVersionCompatibility</param>
        /// <param name="patientCount">int patientCount</param>
        /// <param name="trialCount">int trialCount</param>
        /// <param name="e">Exception e </param>
        public DatabaseGetInformations(string databaseSize, string databaseVersion, int databaseVersionCompatibility,
            int patientCount, int trialCount, Exception e, string databaseApplication = "")
        {
            DatabaseSize = databaseSize;
            WinspiroProVersion = databaseVersion;
            DatabaseVersionCompatibility = databaseVersionCompatibility;
            DatabaseApplication = databaseApplication;
            PatientCount = patientCount;
            TrialCount = trialCount;
            this.e = e;
        }

        /// <summary>
        /// Property contening the string  databaseSize
        /// </summary>
        public string DatabaseSize { get; }

        /// <summary>
        /// Property contening the string  databaseVersion
        /// </summary>
        public string WinspiroProVersion { get; }

        /// <summary>
        /// Property contening the integer databaseVersionCompatibility
        /// </summary>
        public int DatabaseVersionCompatibility { get; }

        /// <summary>
        /// Property contening the string databaseApplication
        /// </summary>
        public string DatabaseApplication { get; }

        /// <summary>
        /// Property contening the integer patientCount
        /// </summary>
        public int PatientCount { get; }

        /// <summary>
        /// Property contening the integer trialCount
        /// </summary>
        public int TrialCount { get; }

        /// <summary>
        /// Property contening the Exception e
        /// </summary>
        public Exception e { get; }
    }

    /// <summary>
    /// Event sent in Import Wisnpiro DatabaseCompete method in case the Import fails due to sql errors
    /// doesn't block the import continue anyway
    /// </summary>
    public class DatabaseImportError : EventArgs
    {
        /// <summary>
        /// The paramatized constructor
        /// </summary>
        /// <param name="exception">This param is for handled gives us the exception </param>
        public DatabaseImportError(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }

    /// <summary>
    /// Event sent in StartImport method in case of Stop importat beginning due to sql query or connection errors
    /// </summary>
    public class DatabaseImportStoppedAtStart : EventArgs
    {
        /// <summary>
        /// The paramatized constructor
        /// </summary>
        /// <param name="exception">This param is for handled gives us the exception </param>
        public DatabaseImportStoppedAtStart(Exception exception)
        {
            Exception = exception;
        }   

        public Exception Exception { get; }
    }

    /// <summary>
    /// Event sent in Sanity's controll to checks  Informations that are the same into AppData
    /// </summary>
    public class winspiroApplicationInfo : EventArgs
    {
        /// <summary>
        /// The paramatized constructor
        /// </summary>
        /// <param name="appName">string appName</param>
        /// <param name="appPath">string appPath</param>
        /// <param name="appDate">string appDate</param>
        /// <param name="appVersion">string appVersion</param>
        public winspiroApplicationInfo(String appName, string appPath, string appDate, string appVersion)
        {
            AppName = appName;
            AppPath = appPath;
            AppDate = appDate;
            AppVersion = appVersion;
        }

        public String AppName { get; }

        public string AppPath { get; }

        public string AppDate { get; }

        public string AppVersion { get; }
    }

    /// <summary>
    /// Event sent in GetArchiveFromXMLAsync methods completed execution, contains archive, exception and status.
    /// </summary>
    public class GetArchiveFromXmlCompleteArgs : EventArgs
    {
        /// <summary>
        /// To create a new instance of GetArchiveFromXmlCompletedEventArgs.
        /// </summary>
        /// <param name="archive">The last archive read, not including the archives read before the stop if
        /// execution was interrupted with a stop command.</param>
        /// <param name="e">Generated exception</param>
        /// <param name="status">The exit status of the GetArchive process</param>
        public GetArchiveFromXmlCompleteArgs(Archive archive, Exception e, ImportStatus status)
        {
            Archive = archive;
            Exception = e;
            Status = status;
        }

        public Archive Archive { get; }

        /// <summary>
        /// Useful to inspect the exception generated by the execution looking at InnerException
        /// </summary>
        public Exception Exception { get; }

        public ImportStatus Status { get; }
    }

    /// <summary>
    /// Event sent in File Xml Get Archive Request, return the xml archiving progress value
    /// </summary>
    public class GetArchiveFromXmlProgressArgs : EventArgs
    {
        /// <summary>
        /// The parameterized constructor
        /// </summary>
        /// <param name="value">a integer progress value </param>
        public GetArchiveFromXmlProgressArgs(int value)
        {
            Value = value;   
        }

        public int Value
        {
            get;
        }
    }
}
