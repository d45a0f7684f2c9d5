// Which database the program runs on: the start-up configuration file (written to move a PC to the network version),
// the configuration in force once the start has chosen, and the MySQL connection it describes.
using System.IO;
using MySqlConnector;
using Newtonsoft.Json;
using DrataRa.Models.Startup;
using SeltaVel;
using ValneviaUtilities;

namespace DrataRa.Services.Startup;

public static class StartupConfigurationService
{
    private static StartupConfiguration _configuration;

    public static string FilePath { get; set; } = Path.Combine(ValneviaFilePaths.ValneviaSpiroMainAppDataFolder, "StartupConfiguration.json");

    public static bool IsConnectionDbFailed { get; set; }

    /// <summary>fromFile: the configuration of the start-up file, null when there is none or it can't be read; else the one in force.</summary>
    public static StartupConfiguration Get(bool fromFile)
    {
        if (!fromFile)
        {
            return _configuration ?? new StartupConfiguration();
        }
        if (!File.Exists(FilePath))
        {
            return null;
        }
        try
        {
            return JsonConvert.DeserializeObject<StartupConfiguration>(File.ReadAllText(FilePath));
        }
        catch (Exception e)
        {
            ValneviaLogger.WriteErrorLog(e);
            return null;
        }
    }

    public static void SetStartupConfiguration(StartupConfiguration configuration) => _configuration = configuration;

    public static bool IsNetVersion() => _configuration?.IsNetVersion == true;

    public static void DeleteFile()
    {
        if (File.Exists(FilePath))
        {
            File.Delete(FilePath);
        }
    }

    public static string GetMySqlConnectionString(StartupConfiguration configuration = null)
    {
        configuration ??= _configuration;
        var builder = new MySqlConnectionStringBuilder
        {
            Server = configuration?.Host ?? "",
            Database = configuration?.DataBaseName ?? "",
            UserID = configuration?.UserName ?? "",
            Password = configuration?.Password ?? "",
            AllowPublicKeyRetrieval = configuration?.AllowPublicKeyRetrieval ?? false
        };
        if (uint.TryParse(configuration?.Port, out var port))
        {
            builder.Port = port;
        }
        return builder.ConnectionString;
    }

    public static bool IsMySqlConnectionStringValid(StartupConfiguration configuration = null)
    {
        try
        {
            using var connection = new MySqlConnection(GetMySqlConnectionString(configuration));
            connection.Open();
            return true;
        }
        catch (Exception e)
        {
            ValneviaLogger.WriteErrorLog(e.Message);
            return false;
        }
    }
}
