// Folders and files of VALNEVIA Spiro. On Windows they stand under C:\VALNEVIA\ValneviaSpiro, where the database
// (the one SyviVia's ValneviaDbContext opens) is; elsewhere under the user's local
// application data. Touches no WPF type.
using System.IO;

namespace ValneviaUtilities;

public static class ValneviaFilePaths
{
    private static readonly string ValneviaRootFolder = OperatingSystem.IsWindows()
        ? @"C:\VALNEVIA"
        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VALNEVIA");

    /// <summary>Exchange folder shared with other programs (GDT, X-change, CNAM, RFI, HL7 files).</summary>
    public static string ValneviaSpiroInteroperabilityMainAppDataFolder { get; } = Path.Combine(ValneviaRootFolder, "ValneviaSpiro");

    /// <summary>Data folder of version 2.x, also searched for exchange files.</summary>
    public static string ValneviaSpiroInteroperabilityMainAppDataFolder2x { get; } = Path.Combine(ValneviaSpiroInteroperabilityMainAppDataFolder, "2x");

    /// <summary>Data folder of version 2.x, ending with a separator (callers append file names to it).</summary>
    public static string ValneviaSpiroMainAppDataFolder { get; } = ValneviaSpiroInteroperabilityMainAppDataFolder2x + Path.DirectorySeparatorChar;

    public static string ValneviaSpiroBackupFolder { get; } = Path.Combine(ValneviaSpiroMainAppDataFolder, "Backup");

    public static string ValneviaSpiroErrorLogFolder { get; } = Path.Combine(ValneviaSpiroMainAppDataFolder, "Logs", "Error");

    public static string ValneviaSpiroDebugLogFolder { get; } = Path.Combine(ValneviaSpiroMainAppDataFolder, "Logs", "Debug");

    public static string ValneviaSpiroImportPendingPath { get; } = Path.Combine(ValneviaSpiroMainAppDataFolder, "ImportPending");

    public static string ValneviaSpiroFirmwaresFolder { get; } = Path.Combine(ValneviaSpiroMainAppDataFolder, "Firmwares");

    public static string ValneviaSpiroAdvertisementsDirectory { get; } = Path.Combine(ValneviaSpiroMainAppDataFolder, "Advertisements");

    public static string ValneviaSpiroBackgroundImageIncentive { get; } = Path.Combine(ValneviaSpiroMainAppDataFolder, "Images", "Incentive");

    /// <summary>Database written by an export, then copied where the user chooses.</summary>
    public static string ValneviaSpiroExportDatabaseFilePath { get; } = Path.Combine(ValneviaSpiroMainAppDataFolder, "export.mirdb");

    public static string ValneviaSpiroConfigurationFilePath { get; } = Path.Combine(ValneviaSpiroMainAppDataFolder, "ValneviaSpiro.config");

    public static string LicenseConfigFilePath { get; } = Path.Combine(ValneviaSpiroMainAppDataFolder, "License", "license.config");

    public static string DDSConfigFilePath { get; } = Path.Combine(ValneviaSpiroMainAppDataFolder, "DDS.config");

    /// <summary>Database of version 1.x, which can be imported.</summary>
    public static string ValneviaSpiro1xDatabaseFilePath { get; } = Path.Combine(ValneviaSpiroInteroperabilityMainAppDataFolder, "1x", "mirspiro.mirdb");

    /// <summary>Folder of the program itself.</summary>
    public static string ValneviaSpiroInstallationPathDirectory => AppContext.BaseDirectory;

    /// <summary>Assistance program, relative to the installation folder.</summary>
    public static string ValneviaSpiroAssistanceRelativePath { get; } = Path.Combine("Assistance", "ValneviaSpiroAssistance.exe");

    /// <summary>Installer of the USB drivers, relative to the installation folder.</summary>
    /// <param name="bitValue">"64" or "32".</param>
    /// <param name="platformCodeValue">"x64" or "x86".</param>
    public static string ValneviaSpiroDriverRelativePath(string bitValue, string platformCodeValue)
        => Path.Combine("Drivers", platformCodeValue, $"ValneviaDrivers{bitValue}.msi");

    public static string ImagesFolderPath => Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

    /// <summary>Temporary folder where a report is turned into DICOM images.</summary>
    public static string DicomTemporaryFolderPath { get; } = Path.Combine(Path.GetTempPath(), "ValneviaSpiroDicom");

    public static string DicomTemporaryPdfPath { get; } = Path.Combine(DicomTemporaryFolderPath, "report.pdf");

    public static string DicomTemporaryJpgPath { get; } = Path.Combine(DicomTemporaryFolderPath, "report.jpg");
}
