using Newtonsoft.Json;

namespace IxvaNia.V5
{
    public class Advertisement(string key, string content, int priority)
    {
        /// <summary>
        /// Advertisement unique identifier
        /// </summary>
        [JsonProperty("key")]
        public string Key { get; set; } = key;

        /// <summary>
        /// Advertisement content
        /// </summary>
        [JsonProperty("content")]
        public string Content { get; set; } = content;

        /// <summary>
        /// Advertisement priority
        /// </summary>
        [JsonProperty("priority")]
        public int Priority { get; set; } = priority;
    }
}
