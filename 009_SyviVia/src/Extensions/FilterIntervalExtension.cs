/*
 * Returns the localized display text for a filter interval, read from the resource key
 * IntervalFilter_ plus its name.
 */
using SyviVia.Enums;
using SyviVia.Properties;
using System.Text;

namespace SyviVia.Extensions
{
    public static class FilterIntervalExtension
    {
        public static string ToCustomString(this FilterInterval intervalFilter)
        {
            return EnumsResources.ResourceManager.GetString($"IntervalFilter_{intervalFilter.ToString()}");
        }
    }
}
