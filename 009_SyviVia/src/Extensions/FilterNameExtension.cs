/*
 * Returns the localized display text for a filter name, read from the resource key FilterName_
 * plus its name.
 */
using SyviVia.Enums;
using SyviVia.Properties;
using System.Text;

namespace SyviVia.Extensions
{
    public static class FilterNameExtension
    {
        public static string ToCustomString(this FilterName filterName)
        {
            return EnumsResources.ResourceManager.GetString($"FilterName_{filterName.ToString()}");
        }
    }
}
