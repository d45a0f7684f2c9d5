/*
 * Serializes only the target version, under the key "version"; leaving out the argument sets it to
 * 2.
 */
using Newtonsoft.Json;

namespace IxvaNia.V5;

public class SwitchVersionRequest
{
    public SwitchVersionRequest(int version = 2)
    {
        Version = version;
    }

    [JsonProperty("version")]
    public int Version { set; get; }
}
