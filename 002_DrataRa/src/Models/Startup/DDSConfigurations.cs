/*
 * Loads and saves the list of named startup configurations, each pairing an application
 * configuration with a DDS configuration. LoadFromFile reads the file at
 * ValneviaFilePaths.DDSConfigFilePath, decrypts it with ValneviaEncrypter and deserializes the
 * JSON with Newtonsoft, and DDSConfigurations wraps such a list.
 */
using ValneviaSecurity;
using ValneviaUtilities;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using DrataRa.Models.Services.DDS;

namespace DrataRa.Models.Startup;

public class DDSConfigurations : Interfaces.Models.IDDSConfigurations
{
    public List<DDSConfigurationsItem> Configurations { get; set; }

    public DDSConfigurations(List<DDSConfigurationsItem> ddsConfigurations)
    {
        Configurations = ddsConfigurations;
    }
}

public class DDSConfigurationsList : List<DDSConfigurationsItem>
{
    /// <summary>
    /// A missing file and any read, decrypt or parse exception all yield an empty list, never a
    /// thrown exception.
    /// </summary>
    public static List<DDSConfigurationsItem> LoadFromFile()
    {
        if (File.Exists(ValneviaFilePaths.DDSConfigFilePath))
        {
            try
            {
                string json = File.ReadAllText(ValneviaFilePaths.DDSConfigFilePath);
                string decrypted = ValneviaEncrypter.Decrypt(json, "<json-password>");

                try
                {
                    return JsonConvert.DeserializeObject<DDSConfigurationsList>(decrypted);
                }
                catch (System.Exception)
                {

                }
            }
            catch (System.Exception)
            {

            }
        }

        return new List<DDSConfigurationsItem>();
    }

    /// <summary>
    /// Writes content unchanged over the file, so LoadFromFile can read it back only if the caller
    /// passed text already encrypted the same way; any write exception returns false.
    /// </summary>
    public static bool SaveToFile(string content)
    {
        try
        {
            File.WriteAllText(ValneviaFilePaths.DDSConfigFilePath, content);
        }
        catch (System.Exception)
        {
            return false;
        }

        return true;
    }
}

public class DDSConfigurationsItem
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("application_configuration")]
    public AppConfiguration AppConfigurationItem { get; set; }

    [JsonProperty("dds_configuration")]
    public DDSConfiguration DDSConfigurationItem { get; set; }
}
