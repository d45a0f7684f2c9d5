/*
 * Converts lists to and from JSON text with Newtonsoft. Empty input gives an empty list rather
 * than an error.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DrataRa.Helper.Utilities;

public static class JsonHelper
{
    internal static List<T> DeserializeJsonArray<T>(string stringToDeserialize)
    {
        // Null, empty or whitespace-only input all give a new empty list.
        if (string.IsNullOrWhiteSpace(stringToDeserialize))
        {
            return new List<T>();
        }

        return JsonConvert.DeserializeObject<List<T>>(stringToDeserialize);
    }

    internal static string SerializeJsonArray<T>(List<T> stringList)
    {
        // The indented format adds line breaks and spaces, but the list's content is unchanged.
        return JsonConvert.SerializeObject(stringList, Formatting.Indented);
    }
}
