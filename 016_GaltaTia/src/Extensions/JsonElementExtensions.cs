using System.Text.Json;

namespace GaltaTia.Extensions;

/// <summary>
/// Extension methods for JsonElement
/// </summary>
public static class JsonElementExtensions
{
    /// <summary>
    /// Gets a string or null value from a key
    /// </summary>
    /// <param name="jsonElement"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string? GetStringOrNull(this JsonElement jsonElement, string key)
    {
        return jsonElement.TryGetProperty(key, out var result) ? result.GetString() : null;
    }
    
    /// <summary>
    /// Gets an int or null value from a key
    /// </summary>
    /// <param name="jsonElement"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static int? GetIntOrNull(this JsonElement jsonElement, string key)
    {
        return jsonElement.TryGetProperty(key, out var result) && result.TryGetInt32(out var intResult) ? intResult : null;
    }
}
