/*
 * Builds lists of EnumObject wrappers that pair each enum value with a display text, and looks a
 * value up in such a list. A text comes from a resource string keyed by the value's name, or else
 * a translation callback, or else the value's name. The list-building overloads are lazy
 * iterators, so lookups run again on every enumeration. Lookup can fall back to a matching static
 * list on EnumsLists.
 */
using System.Reflection;
using System.Resources;
using DrataRa.Helpers.Enums;
using BradeRio.Utilities;

namespace DrataRa.Enums;

public static class EnumHelper
{
    public static IEnumerable<EnumObject<T>> GetEnumObjectList<T>(ResourceManager resourceManager = null, Func<T,string> getTranslation = null) where T : struct, Enum
    {
        return GetEnumObjectList<T>(EnumUtility<T>.GetEnumerable(), resourceManager, getTranslation);
    }
    
    public static IEnumerable<EnumObject<T>> GetEnumObjectList<T>(Func<T,string> getTranslation) where T : struct, Enum
    {
        return GetEnumObjectList<T>(null, getTranslation);
    }

    /// <summary>
    /// Unlike the other overloads, this one requires only a struct, so any struct sequence is
    /// accepted and the source order is kept.
    /// </summary>
    public static IEnumerable<EnumObject<T>> GetEnumObjectList<T>(IEnumerable<T> sourceList, ResourceManager resourceManager = null, Func<T,string> getTranslation = null) where T : struct
    {
        foreach (T enumElement in sourceList)
        {
            EnumObject<T> item = new EnumObject<T>(enumElement);

            // The resource manager wins over the callback when both are given; a missing resource
            // key gives a null description.
            if (resourceManager != null)
            {
                item.LocalizedDescription = resourceManager.GetString(enumElement.ToString());
            }
            else if (getTranslation != null)
            {
                item.LocalizedDescription = getTranslation(item.EnumElement);
            }
            else
            {
                item.LocalizedDescription = item.EnumElement.ToString();
            }

            yield return item;
        }
    }

    public static EnumObject<T> GetItemFromList<T>(T element, IEnumerable<EnumObject<T>> list = null) where T : struct
    {
        if (list == null)
        {
            // With no list given, every public static property of EnumsLists whose type is
            // List<EnumObject<T>> is checked, and the last match wins; if none matches, list stays
            // null and the Where call below throws ArgumentNullException.
            PropertyInfo[] properties = typeof(EnumsLists).GetProperties(BindingFlags.Static | BindingFlags.Public);
            foreach (var property in properties)
            {
                Type type = property.PropertyType;
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && type.GetGenericArguments()[0] == typeof(EnumObject<T>))
                {
                    // For a static property the target argument is ignored, so passing the name
                    // has no effect.
                    list = property.GetValue(property.Name) as List<EnumObject<T>>;
                }
            }
        }

        // Matching is by integer value, so aliases match: AcceptabilityPopupColor.Yellow (1) finds
        // the ORANGE item; no match returns null.
        return list.Where(x => Convert.ToInt32(x.EnumElement) == Convert.ToInt32(element)).FirstOrDefault();
    }
}
