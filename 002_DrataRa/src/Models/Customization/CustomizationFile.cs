/*
 * Maps a customization JSON file through Newtonsoft.Json: a version string, hidden entries,
 * interpretation author settings and allowed device serial numbers with their pid.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DrataRa.Models.Customization;

public class CustomizationFile
{
    [JsonProperty("version")]
    public string Version { get; set; } = string.Empty;

    /// <summary>
    /// Left null when the JSON has no "hidden" key, since no default is set.
    /// </summary>
    [JsonProperty("hidden")]
    public IEnumerable<string> RawHidden { get; set; }

    [JsonProperty("settings")]
    public CustomizationSettings Settings { get; set; }

    [JsonProperty("restrictions")]
    public Restrictions Restrictions { get; set; }
}

public class Restrictions
{
    [JsonProperty("allowed_serial_numbers")]
    public AllowedSerialNumbers[] AllowedSerialNumbers { get; set; }
}

public class AllowedSerialNumbers
{
    [JsonProperty("serial_number")]
    public string SerialNumber { get; set; }

    [JsonProperty("pid")]
    public int Pid { get; set; }
}

public class CustomizationSettings
{
    /// <summary>
    /// The dotted key is one flat name, so Newtonsoft matches it literally, not as a nested path.
    /// </summary>
    [JsonProperty("settings.interpretation.primary_author")]
    public string PrimaryAuthor { get; set; }

    [JsonProperty("settings.interpretation.secondary_author")]
    public string SecondaryAuthor { get; set; }
}
