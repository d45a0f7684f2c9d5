using Newtonsoft.Json.Linq;

namespace GaltaTia.Extensions;

/// <summary>
/// Extension methods for JObject
/// </summary>
public static class JObjectExtensions
{
    /// <summary>
    /// Gets the value of the specified key, or default if the property is not found
    /// </summary>
    /// <param name="jObject"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static T? GetValueOrDefault<T>(this JObject jObject, string key)
    {
        return jObject.GetValue(key) == null ? default(T) : jObject.GetValue(key)!.Value<T>();
    }
    
    /// <summary>
    /// Gets a string or null value from a key
    /// </summary>
    /// <param name="jObject"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string? GetString(this JObject jObject, string key)
    {
        return jObject.GetValue(key)?.Value<string>();
    }
    
    /// <summary>
    /// Gets an int or null value from a key
    /// </summary>
    /// <param name="jObject"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static int GetInt(this JObject jObject, string key)
    {
        return jObject.GetValue(key)!.Value<int>();
    } 
    
    /// <summary>
    /// Gets the json array value of a key in a jobject
    /// </summary>
    /// <param name="jObject"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static JArray? GetJsonArray(this JObject jObject, string key)
    {
        return jObject.GetValue(key)?.Value<JArray>();
    }
}
