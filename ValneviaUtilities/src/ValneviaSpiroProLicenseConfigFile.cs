// The user's choices kept beside the licence (ValneviaFilePaths.LicenseConfigFilePath), as JSON: the user agreement
// accepted and the participation in the improvement program. Touches no WPF type.
using System.IO;
using System.Text.Json;

namespace ValneviaUtilities;

public class ValneviaSpiroProLicenseConfigFile
{
    public bool UserAgreementAccepted { get; set; }

    public bool ParticipatesToImprovementProgram { get; set; }

    /// <summary>Reads the file; when it is missing, throws FileNotFoundException or gives a file with nothing accepted.</summary>
    public static ValneviaSpiroProLicenseConfigFile GetFileFromDefaultPath(bool throwIfNotExists)
    {
        string path = ValneviaFilePaths.LicenseConfigFilePath;
        if (!File.Exists(path))
        {
            if (throwIfNotExists)
                throw new FileNotFoundException("The licence configuration file does not exist.", path);
            return new ValneviaSpiroProLicenseConfigFile();
        }
        return JsonSerializer.Deserialize<ValneviaSpiroProLicenseConfigFile>(File.ReadAllText(path)) ?? new ValneviaSpiroProLicenseConfigFile();
    }

    public async Task WriteFileToDefaultPathAsync()
    {
        string path = ValneviaFilePaths.LicenseConfigFilePath;
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        await File.WriteAllTextAsync(path, JsonSerializer.Serialize(this));
    }
}
