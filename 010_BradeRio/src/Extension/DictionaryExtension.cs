/*
 * Looks up keys without throwing: a missing key gives null, for reference values directly and for
 * value types through a nullable wrapper.
 */
using System.Collections.Generic;

namespace BradeRio.Extension
{
    public static class DictionaryExtension
    {
        public static V GetValueOrDefault<K, V>(this Dictionary<K, V> dictionary, K key) where V : class
        {
            if (dictionary.TryGetValue(key, out var value))
            {
                return value;
            }

            // A key stored with a null value looks the same as a missing key.
            return null;
        }

        public static V? GetNullableValueOrDefault<K, V>(this Dictionary<K, V> dictionary, K key) where V : struct
        {
            if (dictionary.TryGetValue(key, out var value))
            {
                return value;
            }

            return null;
        }
    }
}
