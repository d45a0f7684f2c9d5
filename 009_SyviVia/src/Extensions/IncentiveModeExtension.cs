/*
 * Returns the localized display text for an incentive mode, read from the resource key
 * IncentiveMode_ plus its name.
 */
using SyviVia.Enums;
using SyviVia.Properties;
using System.Text;

namespace SyviVia.Extensions
{
    public static class IncentiveModeExtension
    {
        public static string ToCustomString(this IncentiveMode incentiveMode)
        {
            return EnumsResources.ResourceManager.GetString($"IncentiveMode_{incentiveMode.ToString()}");
        }

    }
}
